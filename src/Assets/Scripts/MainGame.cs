/*
 * Runs a sliding-ball puzzle on a grid laid over a 3D surface. Load parses a level line into
 * balls, vortices and walls, and Restart places the balls. GetBallMessage turns a swipe into a
 * launch of every ball sharing the swiped one's number, and Update moves that group until a member
 * is blocked, then snaps it and checks for a win. All of these share the state occupancy grid, and
 * history keeps one packed entry per move for Undo.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.UI;

public class MainGame : MonoBehaviour
{
    private readonly List<Ball> balls = new List<Ball>();
    private readonly List<Vortex> vortices = new List<Vortex>();
    private readonly List<GameObject> walls = new List<GameObject>();
    private readonly List<Image> ball2Ds = new List<Image>();
    /// <summary>
    /// One entry per move: each ball of the group adds a 12-bit group (4 bits ball id, 8 bits cell
    /// index) above a -1 sentinel.
    /// </summary>
    private readonly Stack<long> history = new Stack<long>();
    private readonly string[][] levels = new string[5][];
    private readonly string[] chapters = new string[] { "Alpha", "Beta", "Gamma", "Delta", "Epsilon", "Zeta" };

    public GameObject[] TheBalls;
    public GameObject[] TheVortices;
    public Sprite[] TheBall2Ds;
    public ISpace space;
    public GameObject wall, gamePanel, menuPanel, gameOver, title, teach;
    public MultiLanguage moveText, scheduleText;
    public Canvas canvas;
    int minimum;

    int xx, yy;
    int level;
    /// <summary>
    /// Number shared by the balls currently in motion, or 0 when nothing moves; GetBallMessage,
    /// Undo and Update all test it.
    /// </summary>
    int movingBall;
    /// <summary>
    /// Cells are indexed x + y*xx, and an occupied cell holds that ball's num.
    /// </summary>
    public int[] state; // 0 - empty; 16 - wall
    Vector3 cameraInitPos;
    Quaternion cameraInitRot;

    void Awake()
    {
        MultiLanguage.language = PlayerPrefs.GetInt("cn", 1) == 1;
        for(int i = 0; i < 5; i++)
        {
            levels[i] = Resources.Load<TextAsset>(chapters[i]).text.Split('\n');
            // For each of the first 15 lines, the digits after '*' are the level's minimum move
            // count, stored at chapter*15 + line for the menu's colouring.
            for (int j = 0; j < 15; j++) MenuItem.mins[i * 15 + j] = int.Parse(levels[i][j].Substring(levels[i][j].IndexOf('*') + 1));
        }
    }
    void Start()
    {
        canvas.scaleFactor = Screen.width / 1080f;
        cameraInitPos = transform.position;
        cameraInitRot = transform.rotation;
    }
    public void Temp(int id)
    {
        Load(levels[(level = id) / 15][id % 15]);
    }
    public void Load(string statement)
    {
        menuPanel.SetActive(false);
        gamePanel.SetActive(true);
        space.gameObject.SetActive(true);
        scheduleText.Start();

        // Tokens are space-separated, and the '#' token must come before balls and walls because
        // it sets xx and allocates state.
        foreach(string each in statement.Split(' '))
        {
            if(each[0] == '#')
            {
                // The letter after '#' picks the surface type ('a' is 0), and two optional hex
                // digits form a parameter, e.g. "#b3f" passes 1 and 3<<8|15 = 783.
                space.Set(each[1] - 'a', each.Length > 3 ? Num(each[2]) << 8 | Num(each[3]) : 0);
                xx = space.GetXX8YY() >> 8;
                yy = space.GetXX8YY() & 0xff;
                state = new int[xx * yy];
            }
            else if(each[0] >= '1' && each[0] <= '9' || each[0] >= 'a' && each[0] <= 'f')
            {
                //balls
                int num = Num(each[0]);
                // A ball token is num, x and y, then the vortex x and y unless num is 8, all as
                // single hex digits; num 1 to 15 picks prefab num-1.
                GameObject ball = Instantiate(TheBalls[num - 1]);
                Ball newBall = ball.AddComponent<Ball>();
                newBall.num = num;
                newBall.xy0 = new float[] { Num(each[1]) + 0.5f, Num(each[2]) + 0.5f };
                newBall.xy = newBall.xy0.Clone() as float[];
                newBall.uv = new float[2];
                newBall.target = new float[2];
                newBall.id = balls.Count;
                balls.Add(newBall);
                ball.transform.SetParent(space.transform);

                // Ball 8 gets no vortex or icon; the other nums pick their vortex by num & 7, so
                // ball 10 ('a') uses vortex 2 like ball 2.
                if (num != 8)
                {
                    //vortices
                    GameObject vortex = Instantiate(TheVortices[(num & 7) - 1]);
                    Vortex newVortex = vortex.AddComponent<Vortex>();
                    newVortex.num = num & 7;
                    newVortex.pos = Num(each[3]) + Num(each[4]) * xx;
                    vortices.Add(newVortex);
                    vortex.transform.SetParent(space.transform);

                    (Vector3 v, Vector3 n) = space.GetPosNorm(new float[] { newVortex.pos % xx + 0.5f, newVortex.pos / xx + 0.5f });
                    vortex.transform.localPosition = v + 0.005f * n;
                    vortex.transform.rotation = Quaternion.LookRotation(space.GetUp((v, n)), n);

                    GameObject ball2D = new GameObject(string.Format("ball2D_{0}", ball2Ds.Count), new Type[] { typeof(Image) });
                    RectTransform rect = ball2D.GetComponent<RectTransform>();
                    rect.SetParent(scheduleText.transform, false);
                    rect.sizeDelta = new Vector2(100, 100);
                    rect.anchoredPosition = new Vector2((MultiLanguage.language ? 60 : 140) + ball2Ds.Count * 100, 0);
                    ball2Ds.Add(ball2D.GetComponent<Image>());
                }
            }
            else if(each[0] == 'w')
            {
                GameObject newWall = Instantiate(wall);
                newWall.transform.SetParent(space.transform);
                newWall.transform.localPosition = ToPos(space.GetPosNorm(new float[] { Num(each[1]) + 0.5f, Num(each[2]) + 0.5f }));
                state[Num(each[1]) + xx * Num(each[2])] = 16;
                walls.Add(newWall);
            }
            else if(each[0] == '*')
            {
                minimum = int.Parse(each.Substring(1));
            }
        }
        Restart();
        GameObject panel = Instantiate(title);
        panel.transform.SetParent(canvas.transform, false);
        panel.GetComponent<FadeAway>().SetText(string.Format("{0} - {1}", chapters[level / 15], level % 15 + 1));

        // The tutorial shows only on the first level and only until Teach stores "th"; it drives
        // the level's first two balls.
        if (level == 0 && !PlayerPrefs.HasKey("th"))
        {
            GameObject teachObject = Instantiate(teach);
            teachObject.transform.SetParent(gamePanel.transform, false);
            teachObject.GetComponent<Teach>().ballA = balls[0];
            teachObject.GetComponent<Teach>().ballB = balls[1];
        }
    }
    public void Restart()
    {
        history.Clear();
        moveText.Set("0");
        movingBall = 0;
        transform.position = cameraInitPos;
        transform.rotation = cameraInitRot;
        // Cells at the current positions are cleared in a separate pass first, so clearing one
        // ball's old cell can't erase a start cell another ball has just written.
        foreach (Ball each in balls) state[(int)each.xy[0] + (int)each.xy[1] * xx] = 0;
        foreach (Ball each in balls)
        {
            state[(int)each.xy0[0] + (int)each.xy0[1] * xx] = each.num;
            each.xy[0] = each.xy0[0];
            each.xy[1] = each.xy0[1];
            each.uv[0] = each.uv[1] = 0;

            (Vector3 v, Vector3 n) = space.GetPosNorm(each.xy);
            each.transform.localPosition = ToPos((v, n));
            each.transform.rotation = Quaternion.LookRotation(n, space.GetUp((v, n)));

            RefreshBall2D(each);
        }
    }
    void RefreshBall2D(Ball ball)
    {
        if (ball.num == 8) return;
        int p = (int)ball.xy[0] + (int)ball.xy[1] * xx;
        // The icon shows the ball's own sprite only when the ball rests on a vortex of matching
        // num & 7; otherwise it shows sprite 0, which Update's win check treats as unsolved.
        foreach (Vortex each in vortices)
            if (each.pos == p && each.num == (ball.num & 7))
            {
                ball2Ds[ball.id].sprite = TheBall2Ds[ball.num];
                return;
            }
        ball2Ds[ball.id].sprite = TheBall2Ds[0];
    }
    public void Undo()
    {
        if (history.Count == 0) return;

        long last = history.Pop();
        moveText.Set(history.Count);
        // While a move is in flight, its balls' start cells were already cleared when it began, so
        // current cells are cleared only for a finished move.
        for (long l = last; movingBall == 0 && l != -1; l >>= 12)
        {
            // In each 12-bit group, bits 8–11 are the ball id and bits 0–7 are its previous cell.
            int id = ((int)l >> 8) & 0xf;
            state[(int)balls[id].xy[0] + (int)balls[id].xy[1] * xx] = 0;
        }
        // Groups decode newest first; shifting the signed long right fills with ones, so it
        // reaches the -1 sentinel after the last group.
        while (last != -1)
        {
            int id = ((int)last >> 8) & 0xf, rec = (int)last & 0xff;
            last >>= 12;
            state[rec] = balls[id].num;
            balls[id].xy[0] = rec % xx + 0.5f;
            balls[id].xy[1] = rec / xx + 0.5f;
            balls[id].uv[0] = balls[id].uv[1] = 0;
            RefreshBall2D(balls[id]);
            MoveBall(balls[id]);
        }
        movingBall = 0;
    }
    public void QuitLevel()
    {
        space.gameObject.SetActive(false);
        foreach (Ball each in balls) Destroy(each.gameObject);
        balls.Clear();
        foreach (Vortex each in vortices) Destroy(each.gameObject);
        vortices.Clear();
        foreach (GameObject each in walls) Destroy(each);
        walls.Clear();
        foreach (Image each in ball2Ds) Destroy(each.gameObject);
        ball2Ds.Clear();

        gamePanel.SetActive(false);
        menuPanel.SetActive(true);
        menuPanel.GetComponent<Menu>().Start();
    }
    public void NextLevel()
    {
        QuitLevel();
        level++;
        Load(levels[level / 15][level % 15]);
    }

    static int Num(char c) { return c > '9' ? c - 'a' + 10 : c - '0'; }
    /// <summary>
    /// Lifts a surface point half a unit along its normal, which is where a ball's centre sits.
    /// </summary>
    static Vector3 ToPos((Vector3 v, Vector3 n) vn) { return vn.v + 0.5f * vn.n; }
    void MoveBall(Ball ball)
    {
        (Vector3 v, Vector3 n) = space.GetPosNorm(ball.xy);
        Vector3 delta = ToPos((v, n)) - ball.transform.localPosition;
        ball.transform.localPosition += delta;

        // Turning |delta|·360/π degrees about Cross(n, delta) is the roll of a radius-0.5 ball
        // over distance |delta|; Rotate takes it as Euler angles, which approximates that for
        // small frame steps.
        ball.transform.Rotate(Vector3.Cross(n, delta) * 360 / (float)Math.PI, Space.World);
    }

    public void GetBallMessage(Ball ball, Vector3 v)
    {
        if(movingBall > 0 || v.magnitude < 0.2)
        {
            return;
        }

        (Vector3 p, Vector3 n) = space.GetPosNorm(ball.xy);
        // Rotates the swipe by this object's rotation, then flattens it onto the surface tangent
        // plane at the ball.
        v = Vector3.ProjectOnPlane(transform.rotation * v, n);
        // Points 0.1 along +x and +y show which way the grid axes run on the surface here.
        float[] xy1 = new float[] { ball.xy[0] + 0.1f, ball.xy[1] }, xy2 = new float[] { ball.xy[0], ball.xy[1] + 0.1f };

        float theta1 = Vector3.Angle(v, space.GetPosNorm(xy1).v - p);
        float theta2 = Vector3.Angle(v, space.GetPosNorm(xy2).v - p);

        int dx = 0, dy = 0;
        // The swipe must lie within 20 degrees of a grid axis; e.g. 30 degrees off +x and 60
        // degrees off +y matches nothing and returns.
        if(theta1 < 20)
        {
            dx = 1;
        }
        else if(theta1 > 160)
        {
            dx = -1;
        }
        else if(theta2 < 20)
        {
            dy = 1;
        }
        else if(theta2 > 160)
        {
            dy = -1;
        }
        else
        {
            return;
        }

        // Every ball with the same num moves together; the query is lazy and is re-evaluated on
        // each use.
        IEnumerable<Ball> superBalls = balls.Where(b => b.num == ball.num);
        int id = (int)ball.xy[0] + (int)ball.xy[1] * xx;

        foreach(Ball each in superBalls)
        {
            // On 100-cell boards the direction passes from ball to ball: if the previous cell's
            // row is 5 or more and this x is 5 or more, (dx,dy) becomes (dy,-dx); else if the
            // previous column is 5 or more and this y is 5 or more, it becomes (-dy,dx).
            if(state.Length == 100)
            {
                if (id / xx >= 5 && each.xy[0] >= 5)
                {
                    int t = dx; dx = dy; dy = -t;
                }
                else if (id % xx >= 5 && each.xy[1] >= 5)
                {
                    int t = dx; dx = -dy; dy = t;
                }
                id = (int)each.xy[0] + (int)each.xy[1] * xx;
            }
            each.uv[0] = 9 * dx;
            each.uv[1] = 9 * dy;
            each.target[0] = each.xy[0] + dx;
            each.target[1] = each.xy[1] + dy;
            // The space may rewrite the target coordinates; it gets a copy of uv, so the ball's
            // velocity is unchanged.
            space.ResetXYUV(each.target, each.uv.Clone() as float[]);
            state[(int)each.xy[0] + (int)each.xy[1] * xx] = 0;
        }

        // A move starts only if every target is on the grid and empty; otherwise velocities and
        // cells are restored below and nothing is recorded.
        if(superBalls.All(b => b.target[0] >= 0 && b.target[0] < xx && b.target[1] >= 0 && b.target[1] < yy && state[(int)b.target[0] + (int)b.target[1] * xx] == 0))
        {
            movingBall = ball.num;

            long courseChange = -1;
            // E.g. ball id 1 at cell 23, then id 3 at cell 40, give (-1<<24) | 0x117<<12 | 0x328.
            foreach (Ball each in superBalls) courseChange = courseChange << 12 | (each.id << 8 | (int)each.xy[0] + (int)each.xy[1] * xx);
            history.Push(courseChange);
            moveText.Set(history.Count);
        }
        else
        {
            foreach (Ball each in superBalls)
            {
                each.uv[0] = each.uv[1] = 0;
                state[(int)each.xy[0] + (int)each.xy[1] * xx] = each.num;
            }
        }
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }

        if(movingBall > 0)
        {
            bool collision = false;
            foreach(Ball each in balls)
            {
                if(each.num == movingBall) //movingBall is a num
                {
                    each.xy[0] += each.uv[0] * Time.deltaTime;
                    each.xy[1] += each.uv[1] * Time.deltaTime;
                    space.ResetXYUV(each.xy, each.uv);
                    MoveBall(each);
                    // An angle over 170 degrees between the velocity and the vector to the target
                    // means the ball has passed it, e.g. moving +x at x 4.6 with target 4.5.
                    if (Vector2.Angle(new Vector2(each.uv[0], each.uv[1]), new Vector2(each.target[0] - each.xy[0], each.target[1] - each.xy[1])) > 170)
                    {
                        int next = space.AskXY(each.xy, each.uv);
                        // A result of -2 is accepted unchecked; -1, or a cell holding a wall or a
                        // ball, counts as a collision.
                        if (next == -2 || next != -1 && state[next] <= 0)
                        {
                            each.target[0] = next % xx + 0.5f;
                            each.target[1] = next / xx + 0.5f;
                        }
                        else
                        {
                            collision = true;
                        }
                    }
                }
            }

            if (collision)
            {
                foreach(Ball each in balls)
                {
                    if(each.num == movingBall)
                    {
                        // Truncation snaps to the cell just reached, e.g. 4.6 becomes 4.5.
                        each.xy[0] = (int)each.xy[0] + 0.5f;
                        each.xy[1] = (int)each.xy[1] + 0.5f;
                        each.uv[0] = 0;
                        each.uv[1] = 0;
                        MoveBall(each);
                        RefreshBall2D(each);
                        state[(int)each.xy[0] + (int)each.xy[1] * xx] = each.num;
                    }
                }

                if(ball2Ds.All(g => g.sprite != TheBall2Ds[0])) // won, game over
                {
                    GameObject panel = Instantiate(gameOver);
                    panel.transform.SetParent(gamePanel.transform, false);
                    panel.GetComponent<GameOver>().Set(level, history.Count, minimum);
                }
                movingBall = 0;
            }
        }
    }
}

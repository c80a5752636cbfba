/*
 * Models the surface a level is played on as one of four shapes, two cylinders and two cones, each
 * mapping a flat grid coordinate to a 3D point and normal. Set picks a shape and has it rebuild
 * the surface mesh and dashed grid line meshes under this object and adjust the main camera's
 * orthographic size. The other public methods forward to the chosen shape. Movement works in
 * cells: AskXY turns a position and direction into a neighbour cell index, ResetXY rewrites
 * coordinates and direction when a point crosses an edge glued to another edge, and GetPosNorm and
 * GetUp place objects on the shape.
 */
using System.Collections.Generic;
using UnityEngine;
public class ISpace : MonoBehaviour
{
    /// <summary>
    /// Contract each shape implements; xy holds the grid coordinate, one unit per cell, and uv
    /// holds a direction whose signs and size pick the move.
    /// </summary>
    private interface IISpace
    {
        int GetXX8YY();
        Vector3 GetUp((Vector3 position, Vector3 normal) vn);
        void DrawSpace(GameObject space, GameObject TheLine, List<GameObject> lines);
        (Vector3, Vector3) GetPosNorm(float[] xy);
        /// <summary>
        /// 0 右 1 左 2 上 3 下
        /// </summary>
        int AskXY(float[] xy, float[] uv);
        void ResetXY(float[] xy, float[] uv);
    }
    /// <summary>
    /// Currently selected shape; null until Set receives an index from 0 to 3.
    /// </summary>
    private IISpace space;
    public GameObject TheLine;
    /// <summary>
    /// The last index and packed parameter given to Set; starting at -1 keeps the first call with a
    /// real shape from being skipped.
    /// </summary>
    int spaceIndex = -1;
    int spaceParam = -1;
    /// <summary>
    /// Grid line objects owned by this component; each shape's DrawSpace destroys the previous ones
    /// before adding its own, so switching shapes leaves no stale lines.
    /// </summary>
    readonly List<GameObject> lines = new();
    /// <summary>
    /// For index 0, param packs the cylinder's width in its upper bits and its height in the low 8
    /// bits, e.g. 0x0608 gives width 6 and height 8; the other shapes use param only in the repeat
    /// check.
    /// </summary>
    public void Set(int index, int param)
    {
        // Same shape and parameter as last time: skip rebuilding the meshes and line objects.
        if (index == spaceIndex && param == spaceParam) return;
        if (index == 0)
            space = new Cylinder(param >> 8, param & 0xFF);
        else if (index == 1)
            space = new Cone90();
        else if (index == 2)
            space = new SkewCylinder();
        else if (index == 3)
            space = new Cone270();
        spaceIndex = index;
        spaceParam = param;
        // Drawing runs on every change, so it also repositions this object and resizes the camera
        // for the new shape.
        space.DrawSpace(gameObject, TheLine, lines);
    }
    /// <summary>
    /// Packed grid size in the same layout as Set's cylinder parameter: the first dimension shifted
    /// up 8 bits, the second in the low byte.
    /// </summary>
    public int GetXX8YY()
    {
        return space.GetXX8YY();
    }
    public (Vector3 v, Vector3 n) GetPosNorm(float[] xy)
    {
        return space.GetPosNorm(xy);
    }
    public Vector3 GetUp((Vector3 position, Vector3 normal) vn)
    {
        return space.GetUp(vn);
    }
    /// <summary>
    /// Modifies the passed arrays in place, so callers see the remapped position and direction.
    /// </summary>
    public void ResetXYUV(float[] xy, float[] uv)
    {
        space.ResetXY(xy, uv);
    }
    /// <summary>
    /// 0 右 1 左 2 上 3 下 -1 不移动 -2 确认赢
    /// </summary>
    public int AskXY(float[] xy, float[] uv)
    {
        // The shapes return the neighbour's cell index (column + row × grid width), -1 for a
        // blocked move or, from SkewCylinder only, -2 when the row coordinate is below 1 or above
        // 17.
        return space.AskXY(xy, uv);
    }
    /// <summary>
    /// Upright cylinder whose circumference equals the grid width, so columns wrap around while
    /// rows stack along the axis.
    /// </summary>
    private class Cylinder : IISpace
    {
        readonly int width, height;
        /// <summary>
        /// Radius is width / 2π, so one grid unit along the circumference is one world unit; width
        /// 6 gives about 0.955.
        /// </summary>
        readonly float RADIUS;
        /// <summary>
        /// Height of the drawn cylinder mesh, which spans local y from -8 to 8 whatever the grid
        /// height.
        /// </summary>
        const int total = 16;
        /// <summary>
        /// Sample steps per grid unit along each line; only every other step gets a quad, giving
        /// dashes and gaps 1/6 unit long.
        /// </summary>
        const int sep = 6;
        const int N = 36;//一周切分多少份
        const float ANGLE = Mathf.PI * 2 / N;//每个切片的角度
        public Cylinder(int width, int height)
        {
            this.width = width;
            this.height = height;
            RADIUS = width / Mathf.PI / 2;
        }
        public int AskXY(float[] xy, float[] uv)
        {
            int t = (int)xy[0] + (int)xy[1] * width;
            // A vertical component with magnitude above 1 picks up (positive) or down; otherwise
            // the sign of uv[0] picks right or left, with zero counting as left.
            int index = Mathf.Abs(uv[1]) > 1 ? (uv[1] > 0 ? 2 : 3) : (uv[0] > 0 ? 0 : 1);
            switch (index)
            {
                case 0:
                    // Moving right from the last column wraps to the first column of the same row,
                    // e.g. width 6, t = 11 gives 6.
                    return t % width == width - 1 ? (t - width + 1) : (t + 1);
                case 1:
                    // Moving left from column 0 wraps to the last column, e.g. t = 6 gives 11.
                    return t % width == 0 ? (t + width - 1) : (t - 1);
                case 2:
                    // The top and bottom rows do not wrap, so moving past them returns -1.
                    return t / width == height - 1 ? -1 : t + width;
                case 3:
                    return t / width == 0 ? -1 : t - width;
                default:
                    return -1;
            }
        }
        public void DrawSpace(GameObject space, GameObject TheLine, List<GameObject> lines)
        {
            // Places the shape 1 unit below the origin and fits the camera's view; every shape
            // sets both when it draws.
            space.transform.position = Vector3.down;
            Camera.main.orthographicSize = 5;
            Vector3[] vertices = new Vector3[N * 2];
            Vector3[] normals = new Vector3[N * 2];
            int[] triangles = new int[N * 6];
            float cosf, sinf;
            // Side mesh: top ring at indices 0 to N-1, bottom ring at N to 2N-1, two triangles per
            // slice.
            for (int i = 0; i < N; i++)
            {
                cosf = Mathf.Cos(ANGLE * i);
                sinf = Mathf.Sin(ANGLE * i);
                vertices[i] = new Vector3(RADIUS * cosf, total / 2, RADIUS * sinf);
                vertices[i + N] = new Vector3(RADIUS * cosf, -total / 2, RADIUS * sinf);
                normals[i] = new Vector3(cosf, 0, sinf);
                normals[i + N] = new Vector3(cosf, 0, sinf);
                triangles[i * 6] = i;
                // 35 is N - 1: the last slice's i + N + 1 would be 2N, past the array, so it uses
                // i + 1 = N, the bottom ring's first vertex, and i - N + 1 = 0, the top ring's
                // first, closing the seam.
                triangles[i * 6 + 1] = i == 35 ? i + 1 : i + N + 1;
                triangles[i * 6 + 2] = i + N;
                triangles[i * 6 + 3] = i == 35 ? i - N + 1 : i + 1;
                triangles[i * 6 + 4] = i == 35 ? i + 1 : i + N + 1;
                triangles[i * 6 + 5] = i;
            }
            space.GetComponent<MeshFilter>().mesh = new Mesh() { vertices = vertices, triangles = triangles, normals = normals };
            float[] pos = new float[2];
            // Clear the previous shape's grid lines before building new ones.
            foreach (var go in lines) Destroy(go);
            lines.Clear();
            // One line object per column boundary; there are only width of them because boundary
            // width lies on boundary 0 around the cylinder.
            int z = sep * height + 1;
            for (int y = 0; y < width; y++)
            {
                vertices = new Vector3[z * 2];
                normals = new Vector3[z * 2];
                triangles = new int[sep * height * 3];
                for (int x = 0; x < z; x++)
                {
                    // Each sample is taken 0.01 either side of the boundary and pushed 0.01 along
                    // the normal, giving a thin strip just above the surface.
                    pos[1] = x / (float)sep;
                    pos[0] = y - 0.01f;
                    (Vector3 p, Vector3 n) = GetPosNorm(pos);
                    vertices[x] = p + 0.01f * n;
                    normals[x] = n;
                    pos[0] = y + 0.01f;
                    (p, n) = GetPosNorm(pos);
                    vertices[x + z] = p + 0.01f * n;
                    normals[x + z] = n;
                    // Only even segments get a quad, so the line is dashed; the indices still fill
                    // the array exactly, (z - 1) / 2 quads × 6 = sep × height × 3.
                    if (x % 2 == 0 && x != z - 1)
                    {
                        triangles[x * 3] = x;
                        triangles[x * 3 + 1] = x + 1;
                        triangles[x * 3 + 2] = x + z + 1;

                        triangles[x * 3 + 3] = x;
                        triangles[x * 3 + 4] = x + z + 1;
                        triangles[x * 3 + 5] = x + z;
                    }
                }
                GameObject line = Instantiate(TheLine);
                line.transform.SetParent(space.transform);
                line.transform.localPosition = Vector3.zero;
                line.GetComponent<MeshFilter>().mesh = new Mesh() { vertices = vertices, triangles = triangles, normals = normals };
                lines.Add(line);
            }
            // Row lines: height + 1 boundaries, each running around the full circumference with
            // sep × width + 1 samples.
            z = sep * width + 1;
            for (int y = 0; y < height + 1; y++)
            {
                vertices = new Vector3[z * 2];
                normals = new Vector3[z * 2];
                triangles = new int[sep * width * 3];
                for (int x = 0; x < z; x++)
                {
                    pos[0] = x / (float)sep;
                    pos[1] = y - 0.01f;
                    (Vector3 p, Vector3 n) = GetPosNorm(pos);
                    vertices[x] = p + 0.01f * n;
                    normals[x] = n;
                    pos[1] = y + 0.01f;
                    (p, n) = GetPosNorm(pos);
                    vertices[x + z] = p + 0.01f * n;
                    normals[x + z] = n;
                    if (x % 2 == 0 && x != z - 1)
                    {
                        // Winding is reversed compared with the column strips because the strip's
                        // offset axis and running axis are swapped, which would otherwise flip the
                        // faces.
                        triangles[x * 3] = x;
                        triangles[x * 3 + 1] = x + z + 1;
                        triangles[x * 3 + 2] = x + 1;

                        triangles[x * 3 + 3] = x;
                        triangles[x * 3 + 4] = x + z;
                        triangles[x * 3 + 5] = x + z + 1;
                    }
                }
                GameObject line = Instantiate(TheLine);
                line.transform.SetParent(space.transform);
                line.transform.localPosition = Vector3.zero;
                line.GetComponent<MeshFilter>().mesh = new Mesh() { vertices = vertices, triangles = triangles, normals = normals };
                lines.Add(line);
            }
        }
        public (Vector3, Vector3) GetPosNorm(float[] xy)
        {
            // The angle grows with xy[0], so a full width is one turn; the minus signs put x = 0
            // at -RADIUS on the x axis and keep the normal pointing outward.
            float cosf = -Mathf.Cos(Mathf.PI * 2 / width * xy[0]), sinf = -Mathf.Sin(Mathf.PI * 2 / width * xy[0]);
            // Height is xy[1] minus height / 2 in integer division, so height 8 centres the grid
            // on the local origin, while an odd height sits half a unit high.
            return (new Vector3(RADIUS * cosf, xy[1] - height / 2, RADIUS * sinf), new Vector3(cosf, 0, sinf));
        }
        public Vector3 GetUp((Vector3 position, Vector3 normal) vn)
        {
            // Cylinders use world up at every point.
            return Vector3.up;
        }
        /// <summary>
        /// e.g. width 6, height 8 gives 0x0608.
        /// </summary>
        public int GetXX8YY() => (width << 8) | height;
        public void ResetXY(float[] xy, float[] uv)
        {
            // Wraps xy[0] back into range by one width; the strict comparisons leave exactly 0 and
            // width unchanged, and uv is not touched.
            if (xy[0] > width)
                xy[0] -= width;
            else if (xy[0] < 0)
                xy[0] += width;
        }
    }
    /// <summary>
    /// Cone whose flattened surface is a 90° sector: the sine of its half-angle is 1/4, and 2π ×
    /// 1/4 = π/2. The size × size grid's corner at (size, size) is the apex, and the grid's right
    /// and top edges are glued together.
    /// </summary>
    private class Cone90 : IISpace
    {
        readonly float sinf = 0.25f, cosf = Mathf.Sqrt(15) / 4;
        const int N = 36;//一周切分多少份
        const int size = 6;
        const int sep = 6;
        const float ANGLE = Mathf.PI * 2 / N;//每个切片的角度
        /// <summary>
        /// Slant length of the drawn cone mesh, giving a base radius of 9 × 0.25 = 2.25.
        /// </summary>
        const float LENGTH = 9;
        public void DrawSpace(GameObject space, GameObject TheLine, List<GameObject> lines)
        {
            // Apex 3 units above the origin; the mesh hangs below it.
            space.transform.position = Vector3.up * 3;
            Camera.main.orthographicSize = 6;
            Vector3[] vertices = new Vector3[1 + N];
            Vector3[] normals = new Vector3[1 + N];
            int[] triangles = new int[N * 3];
            // Vertex N is the apex at the local origin, shared by every fan triangle.
            vertices[N] = Vector3.zero;
            normals[N] = Vector3.up;
            float cosf, sinf;
            for (int i = 0; i < N; i++)
            {
                cosf = Mathf.Cos(ANGLE * i);
                sinf = Mathf.Sin(ANGLE * i);
                // Ring vertex at slant distance LENGTH; its normal is perpendicular to the slant
                // direction in the same vertical plane.
                vertices[i] = new Vector3(this.sinf * cosf, -this.cosf, this.sinf * sinf) * LENGTH;
                normals[i] = new Vector3(this.cosf * cosf, this.sinf, this.cosf * sinf);
                triangles[i * 3] = N;
                triangles[i * 3 + 1] = (i + 1) % N;
                triangles[i * 3 + 2] = i;
            }
            space.GetComponent<MeshFilter>().mesh = new Mesh() { vertices = vertices, triangles = triangles, normals = normals };
            float[] pos = new float[2];
            foreach (var go in lines) Destroy(go);
            lines.Clear();
            // Each of the size + 1 line objects holds two strips, one along each grid axis at the
            // same index, hence 4 rows of z vertices and 12 indices per even sample.
            int z = size * sep + 1;
            for (int y = 0; y <= size; y++)
            {
                vertices = new Vector3[z * 4];
                normals = new Vector3[z * 4];
                triangles = new int[(z - 1) * 6];
                for (int x = 0; x < z; x++)
                {
                    pos[1] = x / (float)sep;
                    pos[0] = y - 0.01f;
                    (Vector3 p, Vector3 n) = GetPosNorm(pos);
                    vertices[x] = p + 0.01f * n;
                    normals[x] = n;
                    pos[0] = y + 0.01f;
                    (p, n) = GetPosNorm(pos);
                    vertices[x + z] = p + 0.01f * n;
                    normals[x + z] = n;
                    if (x % 2 == 0 && x != z - 1)
                    {
                        triangles[x * 6] = x;
                        triangles[x * 6 + 1] = x + 1;
                        triangles[x * 6 + 2] = x + z + 1;

                        triangles[x * 6 + 3] = x;
                        triangles[x * 6 + 4] = x + z + 1;
                        triangles[x * 6 + 5] = x + z;
                    }
                    pos[0] = x / (float)sep;
                    pos[1] = y - 0.01f;
                    (p, n) = GetPosNorm(pos);
                    vertices[x + z * 2] = p + 0.01f * n;
                    normals[x + z * 2] = n;
                    pos[1] = y + 0.01f;
                    (p, n) = GetPosNorm(pos);
                    vertices[x + z * 3] = p + 0.01f * n;
                    normals[x + z * 3] = n;
                    // N is 36, equal to z - 1 for size 6 and sep 6, so this strip stops at the
                    // same sample as the first one.
                    if (x % 2 == 0 && x != N)
                    {
                        triangles[x * 6 + 6] = x + z * 2;
                        triangles[x * 6 + 7] = x + z * 3 + 1;
                        triangles[x * 6 + 8] = x + z * 2 + 1;

                        triangles[x * 6 + 9] = x + z * 2;
                        triangles[x * 6 + 10] = x + z * 3;
                        triangles[x * 6 + 11] = x + z * 3 + 1;
                    }
                }
                GameObject line = Instantiate(TheLine);
                line.transform.SetParent(space.transform);
                line.transform.localPosition = Vector3.zero;
                line.GetComponent<MeshFilter>().mesh = new Mesh() { vertices = vertices, triangles = triangles, normals = normals };
                lines.Add(line);
            }
        }
        public int GetXX8YY() => (size << 8) | size;
        public Vector3 GetUp((Vector3 position, Vector3 normal) vn)
        {
            // Points from the given position toward the apex at the shape's local origin.
            return -vn.position.normalized;
        }
        public (Vector3, Vector3) GetPosNorm(float[] xy)
        {
            // dx and dy measure from the apex corner; with θ = atan2(dy, dx), a reduces to -sin 4θ
            // and d to cos 4θ, so the grid's quarter turn is spread over a full turn of the cone.
            float dx = size - xy[0], dy = size - xy[1];
            float r = Mathf.Sqrt(dx * dx + dy * dy);
            float a = 4 * dx * dy * (dy * dy - dx * dx) / r / r / r / r;
            float d = 1 - 8 * dx / r * dx / r * dy / r * dy / r;
            // The position lies r along the slant (radius r × 0.25), e.g. (0, 6) gives dx 6, dy 0,
            // so a = 0, d = 1 and the point lies 6 down the slant on the +z side.
            return (r * new Vector3(sinf * a, -cosf, sinf * d), new Vector3(cosf * a, sinf, cosf * d));
        }
        /// <summary>
        /// Crossing the right edge while moving right re-enters through the top edge moving down:
        /// (6.2, 3) with uv (1, 0) becomes (3, 5.8) with uv (0, -1), and both points are equally
        /// far from the apex.
        /// </summary>
        public void ResetXY(float[] xy, float[] uv)
        {
            if (xy[0] > size && uv[0] > 0)
            {
                float t = xy[1];
                xy[1] = size * 2 - xy[0];
                xy[0] = t;
                uv[1] = -uv[0];
                uv[0] = 0;
            }
            else if (xy[1] > size && uv[1] > 0)
            {
                // Mirror case: leaving the top edge upward re-enters through the right edge moving
                // left.
                float t = xy[0];
                xy[0] = size * 2 - xy[1];
                xy[1] = t;
                uv[0] = -uv[1];
                uv[1] = 0;
            }
        }
        public int AskXY(float[] xy, float[] uv)
        {
            int t = (int)xy[0] + (int)xy[1] * size;
            int index = Mathf.Abs(uv[1]) > 1 ? (uv[1] > 0 ? 2 : 3) : (uv[0] > 0 ? 0 : 1);
            switch (index)
            {
                case 0:
                    // Moving right from the last column leads to the top row, at a column equal to
                    // the old row, matching ResetXY: t = 17 (column 5, row 2) gives 32 (column 2,
                    // row 5).
                    return t % size == size - 1 ? size * (size - 1) + t / size : t + 1;
                case 1:
                    // The left and bottom edges are borders and return -1.
                    return t % size == 0 ? -1 : t - 1;
                case 2:
                    // Moving up from the top row leads to the last column, at a row equal to the
                    // old column, e.g. 32 gives 17.
                    return t / size == size - 1 ? t % size * size + size - 1 : t + size;
                case 3:
                    return t / size == 0 ? -1 : t - size;
                default:
                    return -1;
            }
        }
    }
    /// <summary>
    /// Cylinder carrying a 6 × 18 grid rotated by an angle whose tangent is 1/3, so the grid lines
    /// wind as helices; leaving one side re-enters on the other side two rows higher or lower.
    /// </summary>
    private class SkewCylinder : IISpace
    {
        const int width = 6, height = 18;
        const int total = 20;
        const int sep = 6;
        const int N = 36;//一周切分多少份
        const float ANGLE = Mathf.PI * 2 / N;//每个切片的角度
        /// <summary>
        /// The glue vector (6, -2) implied by ResetXY has length √40, so the circumference equals
        /// it and one wrap closes exactly.
        /// </summary>
        readonly float RADIUS = Mathf.Sqrt(40) / Mathf.PI / 2;//半径
        /// <summary>
        /// Rotation taking (6, -2) to (√40, 0): 6 × 3/√10 + 2 × 1/√10 = 20/√10 = √40, and 6/√10 -
        /// 6/√10 = 0.
        /// </summary>
        readonly float sinf = 1 / Mathf.Sqrt(10), cosf = 3 / Mathf.Sqrt(10);
        public int AskXY(float[] xy, float[] uv)
        {
            // Rows below 1 or above 17 return -2 before any neighbour is computed, which is why up
            // and down below need no bounds.
            if (xy[1] < 1 || xy[1] > 17) return -2;
            int t = (int)xy[0] + (int)xy[1] * width;
            int index = Mathf.Abs(uv[1]) > 1 ? (uv[1] > 0 ? 2 : 3) : (uv[0] > 0 ? 0 : 1);
            switch (index)
            {
                case 0:
                    // Moving right from the last column leads to the first column two rows up,
                    // matching ResetXY: t = 11 (column 5, row 1) gives 18 (column 0, row 3).
                    return t % width == width - 1 ? (t + width + 1) : (t + 1);
                case 1:
                    // Moving left from column 0 leads to the last column two rows down: 18 gives
                    // 11.
                    return t % width == 0 ? (t - width - 1) : (t - 1);
                case 2:
                    return t + width;
                case 3:
                    return t - width;
                default:
                    return -1;
            }
        }
        public void DrawSpace(GameObject space, GameObject TheLine, List<GameObject> lines)
        {
            // Placed 2 units below the origin; the side mesh spans local y from -10 to 10.
            space.transform.position = Vector3.down * 2;
            Camera.main.orthographicSize = 6f;
            Vector3[] vertices = new Vector3[N * 2];
            Vector3[] normals = new Vector3[N * 2];
            int[] triangles = new int[N * 6];
            float cosf, sinf;
            for (int i = 0; i < N; i++)
            {
                cosf = Mathf.Cos(ANGLE * i);
                sinf = Mathf.Sin(ANGLE * i);
                vertices[i] = new Vector3(RADIUS * cosf, total / 2, RADIUS * sinf);
                vertices[i + N] = new Vector3(RADIUS * cosf, -total / 2, RADIUS * sinf);
                normals[i] = new Vector3(cosf, 0, sinf);
                normals[i + N] = new Vector3(cosf, 0, sinf);
                triangles[i * 6] = i;
                triangles[i * 6 + 1] = i == 35 ? i + 1 : i + N + 1;
                triangles[i * 6 + 2] = i + N;
                triangles[i * 6 + 3] = i == 35 ? i - N + 1 : i + 1;
                triangles[i * 6 + 4] = i == 35 ? i + 1 : i + N + 1;
                triangles[i * 6 + 5] = i;
            }
            space.GetComponent<MeshFilter>().mesh = new Mesh() { vertices = vertices, triangles = triangles, normals = normals };
            float[] pos = new float[2];
            foreach (var go in lines) Destroy(go);
            lines.Clear();
            // 109 = sep × height + 1 samples per column line, and 324 = 108 × 3 indices.
            int z = 109;
            for (int y = 0; y < width; y++)
            {
                vertices = new Vector3[z * 2];
                normals = new Vector3[z * 2];
                triangles = new int[324];
                for (int x = 0; x < z; x++)
                {
                    pos[1] = x / (float)sep;
                    pos[0] = y - 0.01f;
                    (Vector3 p, Vector3 n) = GetPosNorm(pos);
                    vertices[x] = p + 0.01f * n;
                    normals[x] = n;
                    pos[0] = y + 0.01f;
                    (p, n) = GetPosNorm(pos);
                    vertices[x + z] = p + 0.01f * n;
                    normals[x + z] = n;
                    if (x % 2 == 0 && x != z - 1)
                    {
                        triangles[x * 3] = x;
                        triangles[x * 3 + 1] = x + 1;
                        triangles[x * 3 + 2] = x + z + 1;

                        triangles[x * 3 + 3] = x;
                        triangles[x * 3 + 4] = x + z + 1;
                        triangles[x * 3 + 5] = x + z;
                    }
                }
                GameObject line = Instantiate(TheLine);
                line.transform.SetParent(space.transform);
                line.transform.localPosition = Vector3.zero;
                line.GetComponent<MeshFilter>().mesh = new Mesh() { vertices = vertices, triangles = triangles, normals = normals };
                lines.Add(line);
            }
            // 37 = sep × width + 1 samples and 108 = 36 × 3 indices for each of the height + 1 row
            // lines.
            z = 37;
            for (int y = 0; y < height + 1; y++)
            {
                vertices = new Vector3[z * 2];
                normals = new Vector3[z * 2];
                triangles = new int[108];
                for (int x = 0; x < z; x++)
                {
                    pos[0] = x / (float)sep;
                    pos[1] = y - 0.01f;
                    (Vector3 p, Vector3 n) = GetPosNorm(pos);
                    vertices[x] = p + 0.01f * n;
                    normals[x] = n;
                    pos[1] = y + 0.01f;
                    (p, n) = GetPosNorm(pos);
                    vertices[x + z] = p + 0.01f * n;
                    normals[x + z] = n;
                    if (x % 2 == 0 && x != z - 1)
                    {
                        triangles[x * 3] = x;
                        triangles[x * 3 + 1] = x + z + 1;
                        triangles[x * 3 + 2] = x + 1;

                        triangles[x * 3 + 3] = x;
                        triangles[x * 3 + 4] = x + z;
                        triangles[x * 3 + 5] = x + z + 1;
                    }
                }
                GameObject line = Instantiate(TheLine);
                line.transform.SetParent(space.transform);
                line.transform.localPosition = Vector3.zero;
                line.GetComponent<MeshFilter>().mesh = new Mesh() { vertices = vertices, triangles = triangles, normals = normals };
                lines.Add(line);
            }
        }
        public (Vector3, Vector3) GetPosNorm(float[] xy)
        {
            // Rotate the grid coordinate so the glue direction runs around the cylinder, then turn
            // the rotated x into an angle by dividing by RADIUS.
            float x = xy[0] * cosf - xy[1] * sinf;
            float yy = xy[0] * sinf + xy[1] * cosf;
            float cosx = -Mathf.Cos(x / RADIUS), sinx = -Mathf.Sin(x / RADIUS);
            // Height is the rotated y minus 9, half the grid height.
            return (new Vector3(RADIUS * cosx, yy - 9, RADIUS * sinx), new Vector3(cosx, 0, sinx));
        }
        public Vector3 GetUp((Vector3 position, Vector3 normal) vn)
        {
            return Vector3.up;
        }
        public int GetXX8YY() => (width << 8) | height;
        public void ResetXY(float[] xy, float[] uv)
        {
            // Wrapping by one width is paired with a shift of two rows, the same skew used by
            // AskXY's edge cases; uv is left unchanged.
            if (xy[0] > width)
            {
                xy[0] -= width;
                xy[1] += 2;
            }
            else if (xy[0] < 0)
            {
                xy[0] += width;
                xy[1] -= 2;
            }
        }
    }
    /// <summary>
    /// Cone whose flattened surface is a 270° sector, since 2π × 0.75 = 3π/2. It carries a 10 × 10
    /// grid with the quadrant x &gt; 5, y &gt; 5 cut out, the apex at (5, 5), and the cut's two
    /// edges glued together.
    /// </summary>
    private class Cone270 : IISpace
    {
        readonly float sinf = 0.75f, cosf = Mathf.Sqrt(7) / 4;
        const int N = 36;//一周切分多少份
        const int size = 10;
        const int sep = 6;
        const float ANGLE = Mathf.PI * 2 / N;//每个切片的角度
        /// <summary>
        /// Slant length of the drawn mesh, giving a base radius of 8 × 0.75 = 6.
        /// </summary>
        const float LENGTH = 8;
        public void DrawSpace(GameObject space, GameObject TheLine, List<GameObject> lines)
        {
            // Apex 1 unit above the origin.
            space.transform.position = Vector3.up;
            Camera.main.orthographicSize = 7;
            Vector3[] vertices = new Vector3[1 + N];
            Vector3[] normals = new Vector3[1 + N];
            int[] triangles = new int[N * 3];
            vertices[N] = Vector3.zero;
            normals[N] = Vector3.up;
            float cosf, sinf;
            for (int i = 0; i < N; i++)
            {
                cosf = Mathf.Cos(ANGLE * i);
                sinf = Mathf.Sin(ANGLE * i);
                vertices[i] = new Vector3(this.sinf * cosf, -this.cosf, this.sinf * sinf) * LENGTH;
                normals[i] = new Vector3(this.cosf * cosf, this.sinf, this.cosf * sinf);
                triangles[i * 3] = N;
                triangles[i * 3 + 1] = (i + 1) % N;
                triangles[i * 3 + 2] = i;
            }
            space.GetComponent<MeshFilter>().mesh = new Mesh() { vertices = vertices, triangles = triangles, normals = normals };
            float[] pos = new float[2];
            foreach (var go in lines) Destroy(go);
            lines.Clear();
            int z;
            for (int y = 0; y < size + 1; y++)
            {
                // Lines at index 6 and above stop at 5 cells, so neither strip crosses the cut-out
                // quadrant; lower indices span all 10 cells with 61 samples.
                z = sep * (y > 5 ? 5 : size) + 1;
                vertices = new Vector3[z * 4];
                normals = new Vector3[z * 4];
                triangles = new int[(z - 1) * 6];
                for (int x = 0; x < z; x++)
                {
                    pos[1] = x / (float)sep;
                    pos[0] = y - 0.01f;
                    (Vector3 p, Vector3 n) = GetPosNorm(pos);
                    vertices[x] = p + 0.01f * n;
                    normals[x] = n;
                    pos[0] = y + 0.01f;
                    (p, n) = GetPosNorm(pos);
                    vertices[x + z] = p + 0.01f * n;
                    normals[x + z] = n;
                    if (x % 2 == 0 && x != z - 1)
                    {
                        triangles[x * 6] = x;
                        triangles[x * 6 + 1] = x + 1;
                        triangles[x * 6 + 2] = x + z + 1;

                        triangles[x * 6 + 3] = x;
                        triangles[x * 6 + 4] = x + z + 1;
                        triangles[x * 6 + 5] = x + z;
                    }
                    pos[0] = x / (float)sep;
                    pos[1] = y - 0.01f;
                    (p, n) = GetPosNorm(pos);
                    vertices[x + z * 2] = p + 0.01f * n;
                    normals[x + z * 2] = n;
                    pos[1] = y + 0.01f;
                    (p, n) = GetPosNorm(pos);
                    vertices[x + z * 3] = p + 0.01f * n;
                    normals[x + z * 3] = n;
                    if (x % 2 == 0 && x != z - 1)
                    {
                        triangles[x * 6 + 6] = x + z * 2;
                        triangles[x * 6 + 7] = x + z * 3 + 1;
                        triangles[x * 6 + 8] = x + z * 2 + 1;

                        triangles[x * 6 + 9] = x + z * 2;
                        triangles[x * 6 + 10] = x + z * 3;
                        triangles[x * 6 + 11] = x + z * 3 + 1;
                    }
                }
                GameObject line = Instantiate(TheLine);
                line.transform.SetParent(space.transform);
                line.transform.localPosition = Vector3.zero;
                line.GetComponent<MeshFilter>().mesh = new Mesh() { vertices = vertices, triangles = triangles, normals = normals };
                lines.Add(line);
            }
        }
        public int GetXX8YY() => (size << 8) | size;
        public Vector3 GetUp((Vector3 position, Vector3 normal) vn)
        {
            return -vn.position.normalized;
        }
        public (Vector3, Vector3) GetPosNorm(float[] xy)
        {
            // Offsets from the apex at (5, 5), with the names swapped: iy follows xy[0] and ix
            // follows xy[1].
            float iy = 5 - xy[0], ix = 5 - xy[1];
            float r = Mathf.Sqrt(iy * iy + ix * ix);
            // Scaling the flat angle by 4/3 stretches 270° into a full turn, and the offset puts
            // both cut edges at angle 0: (10, 5) gives -π/2 and (5, 10) gives π, both landing on 0
            // mod 2π; the atan2 jump at ±π falls on that seam too.
            float a = Mathf.Atan2(iy, ix) * 4 / 3 + Mathf.PI * 2 / 3;
            float cosf = Mathf.Cos(a), sinf = Mathf.Sin(a);
            return (r * new Vector3(this.sinf * sinf, -this.cosf, this.sinf * cosf), new Vector3(this.cosf * sinf, this.sinf, this.cosf * cosf));
        }
        public void ResetXY(float[] xy, float[] uv)
        {
            // Only points inside the cut quadrant are remapped, and only when the moving component
            // exceeds 1: (5.2, 7) with uv (2, 0) becomes (7, 4.8) with uv (0, -2), and both points
            // are equally far from the apex.
            if (xy[0] > 5 && xy[1] > 5)
            {
                if (uv[0] > 1)
                {
                    float t = xy[1];
                    xy[1] = size - xy[0];
                    xy[0] = t;
                    uv[1] = -uv[0];
                    uv[0] = 0;
                }
                else if (uv[1] > 1)
                {
                    // Leaving upward through y = 5 to the right of the apex re-enters through x =
                    // 5 above it, moving left.
                    float t = xy[0];
                    xy[0] = size - xy[1];
                    xy[1] = t;
                    uv[0] = -uv[1];
                    uv[1] = 0;
                }
            }
        }
        public int AskXY(float[] xy, float[] uv)
        {
            int t = (int)xy[0] + (int)xy[1] * size;
            int index = Mathf.Abs(uv[1]) > 1 ? (uv[1] > 0 ? 2 : 3) : (uv[0] > 0 ? 0 : 1);
            // Cells in the cut quadrant have no neighbours.
            if (t / size >= 5 && t % size >= 5)
                return -1;
            switch (index)
            {
                case 0:
                    // Moving right from column 4 in rows 5 to 9 crosses the seam, swapping column
                    // and row, e.g. 74 (column 4, row 7) gives 47 (column 7, row 4); column 9 is a
                    // border.
                    return t % size == 4 && t / size >= 5 ? (t % size * size + t / size) : (t % size == 9 ? -1 : t + 1);
                case 1:
                    return t % size == 0 ? -1 : t - 1;
                case 2:
                    // Moving up from row 4 in columns 5 to 9 swaps back, e.g. 47 gives 74; row 9
                    // is a border.
                    return t / size == 4 && t % size >= 5 ? (t % size * size + t / size) : (t / size == 9 ? -1 : t + size);
                case 3:
                    return t / size == 0 ? -1 : t - size;
                default:
                    return -1;
            }
        }
    }
}

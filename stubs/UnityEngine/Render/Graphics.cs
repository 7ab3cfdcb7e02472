// Stand-in for UnityEngine.GL, Graphics and Gizmos (Unity engine): nothing is drawn.
namespace UnityEngine
{
    public sealed class GL
    {
        public const int QUADS = 7, LINES = 1;
        static int s_Depth;

        public static void PushMatrix() => s_Depth++;
        public static void PopMatrix() { if (s_Depth > 0) s_Depth--; }
        public static void LoadOrtho() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex(Vector3 v) { }
        public static void Vertex3(float x, float y, float z) { }
        public static void Color(UnityEngine.Color c) { }
    }

    public sealed class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (source == null || dest == null || source.width <= 0 || source.height <= 0) return;
            byte[] s = source.Pixels, d = dest.Pixels;
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                {
                    int sx = x * source.width / dest.width, sy = y * source.height / dest.height;
                    System.Buffer.BlockCopy(s, (sy * source.width + sx) * 4, d, (y * dest.width + x) * 4, 4);
                }
        }
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}

// Stand-in for the Unity engine (not Unity itself): terrains. Nothing is rendered; TerrainData
// holds real heights, alphamaps, detail layers, prototypes and tree instances, and Terrain its
// settings and neighbours, so that what the scripts write can be read back.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum DetailRenderMode { GrassBillboard, VertexLit, Grass }

    public class SplatPrototype
    {
        public Texture2D texture, normalMap;
        public Vector2 tileSize = new Vector2(15, 15), tileOffset;
    }

    public class TreePrototype
    {
        public GameObject prefab;
        public float bendFactor;
    }

    public class DetailPrototype
    {
        public GameObject prototype;
        public Texture2D prototypeTexture;
        public float minWidth = 1, maxWidth = 2, minHeight = 1, maxHeight = 2, noiseSpread = 0.1f, bendFactor = 0.1f;
        public Color healthyColor = new Color(0.263f, 0.976f, 0.165f), dryColor = new Color(0.804f, 0.737f, 0.102f);
        public DetailRenderMode renderMode = DetailRenderMode.Grass;
        public bool usePrototypeMesh;
    }

    public struct TreeInstance
    {
        public Vector3 position;
        public float widthScale, heightScale, rotation;
        public Color32 color, lightmapColor;
        public int prototypeIndex;
    }

    public class TerrainData : Object
    {
        float[,] m_Heights = new float[33, 33];
        float[,,] m_Alphamaps = new float[16, 16, 1];
        Texture2D[] m_AlphamapTextures; // once handed out, these textures hold the splat maps
        int[][,] m_Details = new int[0][,];
        int m_DetailResolution = 1024, m_DetailPerPatch = 8;
        SplatPrototype[] m_Splats = new SplatPrototype[0];
        DetailPrototype[] m_DetailPrototypes = new DetailPrototype[0];
        Vector3 m_Size = new Vector3(2000, 600, 2000);

        public TreePrototype[] treePrototypes = new TreePrototype[0];
        public TreeInstance[] treeInstances = new TreeInstance[0];
        public int baseMapResolution = 1024;
        public float wavingGrassSpeed = 0.5f, wavingGrassAmount = 0.5f, wavingGrassStrength = 0.5f;
        public Color wavingGrassTint = new Color(0.7f, 0.6f, 0.5f);

        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        // ---- heights: stored 0..1 as [y, x], scaled by size.y when read as world heights ----

        public int heightmapResolution
        {
            get { return m_Heights.GetLength(0); }
            // Any value is taken as it stands, unlike Unity, which rounds it to a power of two
            // plus one within its limits.
            set { m_Heights = new float[value, value]; }
        }

        public float GetHeight(int x, int y)
        {
            int r = heightmapResolution - 1;
            return m_Heights[Mathf.Clamp(y, 0, r), Mathf.Clamp(x, 0, r)] * m_Size.y;
        }

        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            float[,] h = new float[height, width];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++) h[y, x] = m_Heights[yBase + y, xBase + x];
            return h;
        }

        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            for (int y = 0; y < heights.GetLength(0); y++)
                for (int x = 0; x < heights.GetLength(1); x++) m_Heights[yBase + y, xBase + x] = Mathf.Clamp01(heights[y, x]);
        }

        /// <summary>The bilinear world height at normalized x, y.</summary>
        public float GetInterpolatedHeight(float x, float y)
        {
            int r = heightmapResolution - 1;
            float fx = Mathf.Clamp01(x) * r, fy = Mathf.Clamp01(y) * r;
            int x0 = Mathf.Min((int)fx, r - 1), y0 = Mathf.Min((int)fy, r - 1);
            float tx = fx - x0, ty = fy - y0;
            float a = Mathf.Lerp(m_Heights[y0, x0], m_Heights[y0, x0 + 1], tx);
            float b = Mathf.Lerp(m_Heights[y0 + 1, x0], m_Heights[y0 + 1, x0 + 1], tx);
            return Mathf.Lerp(a, b, ty) * m_Size.y;
        }

        /// <summary>The surface normal at normalized x, y, from the height differences one sample apart.</summary>
        public Vector3 GetInterpolatedNormal(float x, float y)
        {
            int r = heightmapResolution - 1;
            float d = 1f / r;
            float dx = (GetInterpolatedHeight(x + d, y) - GetInterpolatedHeight(x - d, y)) / (2 * d * m_Size.x);
            float dz = (GetInterpolatedHeight(x, y + d) - GetInterpolatedHeight(x, y - d)) / (2 * d * m_Size.z);
            return new Vector3(-dx, 1, -dz).normalized;
        }

        public float GetSteepness(float x, float y) { return Vector3.Angle(GetInterpolatedNormal(x, y), Vector3.up); }

        // ---- splat maps: [y, x, layer], one layer per splat prototype ----

        public SplatPrototype[] splatPrototypes
        {
            get { return m_Splats; }
            set { m_Splats = value; m_Alphamaps = new float[alphamapResolution, alphamapResolution, Mathf.Max(1, value.Length)]; m_AlphamapTextures = null; }
        }
        public int alphamapResolution
        {
            get { return m_Alphamaps.GetLength(0); }
            set { m_Alphamaps = new float[value, value, alphamapLayers]; m_AlphamapTextures = null; }
        }
        public int alphamapLayers { get { return m_Alphamaps.GetLength(2); } }

        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            float[,,] a = new float[height, width, alphamapLayers];
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    for (int l = 0; l < alphamapLayers; l++) a[j, i, l] = m_AlphamapTextures != null ? m_AlphamapTextures[l / 4].GetPixel(x + i, y + j)[l % 4] : m_Alphamaps[y + j, x + i, l];
            return a;
        }

        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            for (int j = 0; j < map.GetLength(0); j++)
                for (int i = 0; i < map.GetLength(1); i++)
                    for (int l = 0; l < Mathf.Min(alphamapLayers, map.GetLength(2)); l++)
                    {
                        m_Alphamaps[y + j, x + i, l] = map[j, i, l];
                        if (m_AlphamapTextures == null) continue;
                        Color c = m_AlphamapTextures[l / 4].GetPixel(x + i, y + j);
                        c[l % 4] = map[j, i, l];
                        m_AlphamapTextures[l / 4].SetPixel(x + i, y + j, c);
                    }
        }

        /// <summary>The splat maps as textures, four layers to a texture in r, g, b and a; the same textures each time, which hold the maps from then on.</summary>
        public Texture2D[] alphamapTextures
        {
            get
            {
                if (m_AlphamapTextures != null) return m_AlphamapTextures;
                int res = alphamapResolution, count = (alphamapLayers + 3) / 4;
                Texture2D[] textures = new Texture2D[count];
                for (int t = 0; t < count; t++)
                {
                    textures[t] = new Texture2D(res, res) { name = "SplatAlpha " + t };
                    for (int y = 0; y < res; y++)
                        for (int x = 0; x < res; x++)
                        {
                            Color c = new Color(0, 0, 0, 0);
                            for (int k = 0; k < 4 && t * 4 + k < alphamapLayers; k++) c[k] = m_Alphamaps[y, x, t * 4 + k];
                            textures[t].SetPixel(x, y, c);
                        }
                }
                return m_AlphamapTextures = textures;
            }
        }

        // ---- detail layers: one int[y, x] density map per detail prototype ----

        public DetailPrototype[] detailPrototypes
        {
            get { return m_DetailPrototypes; }
            set { m_DetailPrototypes = value; m_Details = value.Select(p => new int[m_DetailResolution, m_DetailResolution]).ToArray(); }
        }
        public int detailResolution { get { return m_DetailResolution; } }
        public int detailResolutionPerPatch { get { return m_DetailPerPatch; } }

        public void SetDetailResolution(int detailResolution, int resolutionPerPatch)
        {
            m_DetailResolution = detailResolution;
            m_DetailPerPatch = resolutionPerPatch;
            m_Details = m_Details.Select(d => new int[detailResolution, detailResolution]).ToArray();
        }

        public int[,] GetDetailLayer(int xBase, int yBase, int width, int height, int layer)
        {
            int[,] d = new int[height, width];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++) d[y, x] = m_Details[layer][yBase + y, xBase + x];
            return d;
        }

        public void SetDetailLayer(int xBase, int yBase, int layer, int[,] details)
        {
            for (int y = 0; y < details.GetLength(0); y++)
                for (int x = 0; x < details.GetLength(1); x++) m_Details[layer][yBase + y, xBase + x] = details[y, x];
        }

    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData;
        public float heightmapPixelError = 5, basemapDistance = 1000, treeDistance = 5000, detailObjectDistance = 80, detailObjectDensity = 1;
        public float treeBillboardDistance = 50, treeCrossFadeLength = 5;
        public int heightmapMaximumLOD, treeMaximumFullLODCount = 50;
        public bool castShadows = true;
        public Material materialTemplate;
        /// <summary>How many times Flush was called.</summary>
        public int flushed;

        public Terrain leftNeighbor { get; private set; }
        public Terrain topNeighbor { get; private set; }
        public Terrain rightNeighbor { get; private set; }
        public Terrain bottomNeighbor { get; private set; }


        public void SetNeighbors(Terrain left, Terrain top, Terrain right, Terrain bottom)
        {
            leftNeighbor = left;
            topNeighbor = top;
            rightNeighbor = right;
            bottomNeighbor = bottom;
        }

        /// <summary>
        /// Only counts the call; nothing is rendered or updated.
        /// </summary>
        public void Flush() { flushed++; }

        public static GameObject CreateTerrainGameObject(TerrainData assignTerrain)
        {
            GameObject g = new GameObject("Terrain");
            g.AddComponent<Terrain>().terrainData = assignTerrain;
            g.AddComponent<TerrainCollider>().terrainData = assignTerrain;
            return g;
        }
    }
}

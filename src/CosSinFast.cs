using UnityEngine;

/// <summary>
/// Sine and cosine tables for each whole degree, built once.
/// </summary>
public static class CosSinFast {

    public static float[] Sin = new float[360];
    public static float[] Cos = new float[360];

    public static void InitTab()
    {
        for (int i = 0; i < 360; i++)
        {
            Sin[i] = Mathf.Sin(i * Mathf.Deg2Rad);
            Cos[i] = Mathf.Cos(i * Mathf.Deg2Rad);
        }
    }
}

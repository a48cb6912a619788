/*
 * Serializable pairing of a Terrain with its tile coordinate.
 */
using UnityEngine;

[System.Serializable]
public class TempTerrain_Class {

    public Terrain terrain;
    public Vector2 tile;

    public TempTerrain_Class(Terrain terrain, Vector2 tile)
    {
        this.terrain = terrain;
        this.tile = tile;
    }
}

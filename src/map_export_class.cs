/*
 * Serializable holder of export progress: four tile_class slots, three subtile counters, a
 * last-tile flag and a progress value.
 */
using UnityEngine;

[System.Serializable] public class map_export_class
{

    public bool last_tile;

    public tile_class tiles;
    public tile_class tile;
    public tile_class subtiles;
    public tile_class subtile;
    public int subtiles_total;
    public int subtile_total;
    public int subtile2_total;
    public float progress;


    // --------------------------------------------------------
    public map_export_class()
    {

        // Allocating every tile_class here means a new instance never has null tile fields.
        tiles = new tile_class();
        tile = new tile_class();
        subtiles = new tile_class();
        subtile = new tile_class();

    }

}

/*
 * Holds terrain helpers for a tiled set of terrains. They measure slope from four height samples
 * that may cross into neighbouring tiles, and find a tile by world position, grid cell or name.
 * generate_object places objects row by row over a prelayer area and returns a code. It gives 1
 * when a batch of rows is done, 3 after it enters a child prelayer pushed on prelayer_stack, and 2
 * when an area ends. convert_terrains_to_mesh builds one mesh per active terrain and keeps each
 * vertex array at the terrain's list position. It then computes normals and tangents, and the
 * border methods read the next tile's vertices from those arrays. The methods share state through
 * fields such as preterrain, prelayer, current_layer and the filter values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class terraincomposer_save : MonoBehaviour
{
    /// <summary>
    /// Returns the slope in degrees at local point (x, y). It samples heights at the four corners
    /// of a square reaching smooth heightmap steps from the nearest sample. A corner past the tile
    /// edge is read from the neighbouring tile, or the square is shifted inward when there is none.
    /// The slope is atan of the rounded height spread over the square's width.
    /// </summary>
    public virtual float calc_terrain_angle(terrain_class preterrain1, float x, float y, int smooth)
    {
            bool secondterrain = false;
            Vector3 size = preterrain1.terrain.terrainData.size;
            float res = preterrain1.terrain.terrainData.heightmapResolution;
            // World units per heightmap step, which is also used for y. Example: size.x 1000 and
            // resolution 513 give 1000 / 512 ≈ 1.953.
            float conv_x = size.x / (res - 1);

            // Truncates to a heightmap index. With conv_x 1.953, x = 100 gives x0 = 51.
            short x0 = (short)(x / conv_x);
            short y0 = (short)(y / conv_x);
            // Point 1 is (-smooth, +smooth), 2 is (-,-), 3 is (+,-) and 4 is (+,+). Points 1 and 2
            // always share an x, as do 3 and 4, so only x1 and x4 are tested below.
            short x1 = (short)(x0 - smooth);
            short y1 = (short)(y0 + smooth);
            short x2 = (short)(x0 - smooth);
            short y2 = (short)(y0 - smooth);
            short x3 = (short)(x0 + smooth);
            short y3 = (short)(y0 - smooth);
            short x4 = (short)(x0 + smooth);
            short y4 = (short)(y0 + smooth);

            // Each corner has its own terrain so that it can be switched to a neighbour on its
            // own. Terrain 1 serves point 1, 2 serves point 2, 3 serves point 3 and 4 serves point
            // 4.
            terrain_class nextterrain1 = preterrain1;
            terrain_class nextterrain2 = preterrain1;
            terrain_class nextterrain3 = preterrain1;
            terrain_class nextterrain4 = preterrain1;

                // Only one x side is handled, so smooth must stay below the tile width.
                if (x1 < 0)
                {
                    // Slot 3 of neighbors is the tile consulted on the -x side.
                    if (preterrain1.neighbors[3] != null)
                    {
                        nextterrain1 = preterrain1.neighbors[3];
                        nextterrain2 = nextterrain1;
                        // Index res-1 of the neighbour is the same border as index 0 here. With
                        // res 513, x1 = -2 maps to 510.
                        x1 = (short)(res - 1 + x1);
                        x2 = x1;
                        secondterrain = true;
                    }
                    else
                    {
                        // With no neighbour, the square slides inward by the overshoot and keeps
                        // its 2*smooth width. For example, x1 = -2 and x4 = 2 become 0 and 4.
                        x4 = (short)(x4 - x1);
                        x3 = x4;
                        x1 = 0;
                        x2 = x1;
                    }
                }
                else if (x4 > res - 1)
                {
                    // Slot 1 of neighbors is the tile consulted on the +x side.
                    if (preterrain1.neighbors[1] != null)
                    {
                        nextterrain4 = preterrain1.neighbors[1];
                        nextterrain3 = nextterrain4;
                        x4 = (short)(x4 - (res - 1));
                        x3 = x4;
                        secondterrain = true;
                    }
                    else
                    {
                        x1 = (short)(x1 - (x4 - (res - 1)));
                        x2 = x1;
                        x4 = (short)(res - 1);
                        x3 = x4;
                    }
                }

                // The y step asks the tiles already chosen for x, so a diagonal corner is reached
                // as a neighbour of a neighbour.
                if (y2 < 0)
                {
                    if (nextterrain1.neighbors[0] != null)
                    {
                        nextterrain2 = nextterrain1.neighbors[0];
                        nextterrain3 = nextterrain4.neighbors[0];
                        y2 = (short)(res - 1 + y2);
                        y3 = y2;
                        secondterrain = true;
                    }
                    else
                    {
                        y1 = (short)(y1 - y2);
                        y4 = y1;
                        y2 = 0;
                        y3 = y2;
                    }
                }
                else if (y1 > res - 1)
                {
                    // Slot 2 of neighbors is used past the +y edge and slot 0 below y = 0. Corners
                    // 1 and 4 move on the +y side, and corners 2 and 3 move on the -y side.
                    if (nextterrain4.neighbors[2] != null)
                    {
                        nextterrain1 = nextterrain1.neighbors[2];
                        nextterrain4 = nextterrain4.neighbors[2];
                        y1 = (short)(y1 - (res - 1));
                        y4 = y1;
                        secondterrain = true;
                    }
                    else
                    {
                        y2 = (short)(y2 - (y1 - (res - 1)));
                        y3 = y2;
                        y1 = (short)(res - 1);
                        y4 = y1;
                    }
                }

                float corner1 = 0, corner2 = 0, corner3 = 0, corner4 = 0;

                // When no corner crossed a tile edge, all four samples come from the starting
                // terrain.
                if (secondterrain)
                {
                    corner1 = nextterrain1.terrain.terrainData.GetHeight(x1, y1);                    
                    corner2 = nextterrain4.terrain.terrainData.GetHeight(x4, y4);                    
                    corner3 = nextterrain2.terrain.terrainData.GetHeight(x2, y2);                    
                    corner4 = nextterrain3.terrain.terrainData.GetHeight(x3, y3);
                }
                else
                {
                    corner1 = preterrain1.terrain.terrainData.GetHeight(x1, y1);
                    corner2 = preterrain1.terrain.terrainData.GetHeight(x4, y4);
                    corner3 = preterrain1.terrain.terrainData.GetHeight(x2, y2);
                    corner4 = preterrain1.terrain.terrainData.GetHeight(x3, y3);
                }

            float min = 0, max = 0;

                // The min and max are taken over the four corner heights.
                if (corner1 > corner2)
                {
                    max = corner1;
                    min = corner2;
                }
                else
                {
                    max = corner2;
                    min = corner1;
                }

                if (corner3 > max) max = corner3;
                if (corner4 > max) max = corner4;

                if (corner3 < min) min = corner3;
                if (corner4 < min) min = corner4;
                
                // Quantises the height spread to steps of 1 / (101 - round_angle). With
                // round_angle 1, a spread of 0.4567 becomes round(45.67) / 100 = 0.46.
                float height = Mathf.Round((max - min) * (101 - settings.round_angle)) / (101 - settings.round_angle);
                // The horizontal span between the corners: 2*smooth steps of conv_x.
                float width = conv_x * (smooth * 2);

                // For example, when height equals width, atan gives π/4 radians, which Rad2Deg
                // scales to 45 degrees.
                return Mathf.Atan(height / width) * Rad2Deg;
        }

    /// <summary>
    /// Finds the first terrain whose rect contains the world x/z point. On overlap the earlier list
    /// entry wins, and -1 means no terrain holds the point.
    /// </summary>
    public virtual int find_terrain_by_position(Vector3 position)
    {
        for (int i = 0; i < terrains.Count; i++)
        {
            if (terrains[i].rect.Contains(new Vector2(position.x, position.z)))
            {
                return i;                
            }
        }
        return -1;
    }
    
    /// <summary>
    /// Finds the terrain at a tile cell. On a miss it logs once, guarded by generate_error, resets
    /// every tile, and returns 0 rather than -1. generate_object clears generate_error again when
    /// it returns 2.
    /// </summary>
    public virtual int find_terrain(int tile_x, int tile_y)
    {
        for (int i = 0; i < terrains.Count; i++)
        {
            if (terrains[i].tile_x == tile_x && terrains[i].tile_z == tile_y)
            {
                return i;
            }
        }

        if (!generate_error)
        {
            Debug.Log("The order of the terrains has been changed! If you have more terrains please shift click <Fit All> in Terrain List -> Data -> Size.");
            generate_error = true;

            reset_terrains_tiles(script_base);
        }

        return 0;
    }

    /// <summary>
    /// Computes how many tiles per axis and in total the terrainTiles grid still lacks. Example: a
    /// 3×3 target, terrains[0].tiles of 2×2 and 4 terrains give (1, 1) and 5.
    /// </summary>
    public virtual void calc_terrain_needed_tiles()
    {
        terrainInstances = new Vector2(terrainTiles.x - terrains[0].tiles.x, terrainTiles.y - terrains[0].tiles.y);
        terrain_instances = (int)(terrainTiles.x * terrainTiles.y - terrains.Count);
    }

    public virtual void calc_terrain_one_more_tile()
    {
        // terrain_tiles is one more than the current x tile count before the shortfall is
        // recomputed.
        terrain_tiles = (int)(terrains[0].tiles.x + 1);
        calc_terrain_needed_tiles();
    }

    /// <summary>
    /// Turns a row-major index into a cell using integer division. Index 7 with tiles.x = 3 gives y
    /// = 2 and x = 1.
    /// </summary>
    public virtual tile_class calc_terrain_tile(int terrain_index, tile_class tiles)
    {
        tile_class t = new tile_class();
        t.y = terrain_index / tiles.x;
        t.x = terrain_index - (t.y * tiles.x);

        return t;
    }

    /// <summary>
    /// This is the inverse of calc_terrain_tile. For cell (1, 2) with tiles.x = 3 it gives 1 + 2 *
    /// 3 = 7.
    /// </summary>
    public virtual int calc_terrain_index2(tile_class tile, tile_class tiles)
    {
        return (tile.x + (tile.y * tiles.x));
    }  

    /// <summary>
    /// Matches by GameObject name, so with duplicate names the first terrain wins. Entries without
    /// an assigned terrain are skipped.
    /// </summary>
    public virtual int find_terrain_by_name(Terrain terrain)
    {
        String terrain_name = terrain.name;

        for (int i = 0; i < terrains.Count; i++)
        {
            if (terrains[i].terrain && terrains[i].terrain.name == terrain_name) return i;
        }

        return -1;
    }

    /// <summary>
    /// The loop bound is this instance's terrain count, so script_save.terrains must be at least
    /// that long.
    /// </summary>
    public virtual void reset_terrains_tiles(terraincomposer_save script_save)
    {
        for (int i = 0; i < terrains.Count; i++)
        {
            script_save.terrains[i].tiles = new Vector2(1, 1);
            script_save.terrains[i].tile_x = 0;
            script_save.terrains[i].tile_z = 0;
        }
    }

    /// <summary>
    /// Formats a duration. Under a minute, 42.123 gives "42.12" whatever display_seconds is.
    /// 125.5678 gives min 2, intime 5 and sec 56, which is "2:05.56", or "2:05" without hundredths.
    /// F2 uses the current culture's decimal separator.
    /// </summary>
    public virtual string sec_to_timeMin(float seconds, bool display_seconds)
    {
        string return_string;
        int min = (int)(seconds / 60);

        seconds -= min * 60;

        if (min == 0) return_string = seconds.ToString("F2");
        else
        {
            int intime = (int)seconds;

            seconds -= intime;

            int sec = (int)(seconds * 100);

            if (!display_seconds) return_string = min + ":" + intime.ToString("D2");
            else return_string = min + ":" + intime.ToString("D2") + "." + sec.ToString("D2");
        }

        return return_string;
    }

    /// <summary>
    /// Finds the scene object by name and fetches its component by type name. If the object is
    /// missing, rtpLod_script keeps its old value.
    /// </summary>
    public virtual void get_rtp_lodmanager()
    {
        RTP_LODmanager1 = GameObject.Find("_RTP_LODmanager");

        if (RTP_LODmanager1)
        {
            rtpLod_script = RTP_LODmanager1.GetComponent("RTP_LODmanager");
        }
    }

    /// <summary>
    /// Each call handles generate_speed + 1 rows, walking y downward from prelayer3.y. It stops
    /// early with 3 when a placed object opens a child prelayer, and returns 2 when the area's
    /// bottom is passed.
    /// </summary>
    public virtual int generate_object(prelayer_class prelayer3)
    {
        // This is the call rate: 0.02 s since the previous call gives 50.
        frames = 1 / (Time.realtimeSinceStartup - auto_speed_time);
        auto_speed_time = Time.realtimeSinceStartup;

        break_x = false;
        row_object_count = 0;
        prelayer3.counter_y = prelayer3.y;

        while (prelayer3.counter_y >= prelayer3.y - (generate_speed * prelayer.prearea.step.y) )
        {
                generate_call_time = Time.realtimeSinceStartup;

                float y_start = prelayer3.y;

                if (prelayer3.counter_y >= prelayer3.prearea.area.yMin)
                {
                    // In world mode or for nested prelayers, each terrain is flagged for whether
                    // its rect holds its own area x at the row where the batch began.
                    if (generate_world_mode || prelayer3.index > 0)
                    {
                        for (int i = 0; i < terrains.Count; i++)
                        {
                            if (terrains[i].rect.Contains(new Vector2(terrains[i].prearea.area.x, y_start)))
                            {
                                terrains[i].on_row = true;
                            }
                            else terrains[i].on_row = false;
                        }
                    }

                    // break_x_value resumes a row part-way after an earlier call left through the
                    // child-prelayer return.
                    prelayer3.x = prelayer3.prearea.area.x + prelayer3.break_x_value;


                    for (; prelayer3.x <= prelayer3.prearea.area.xMax; prelayer3.x += prelayer3.prearea.step.x)
                    {
                        float counter_x = prelayer3.x;
                        float counter_y = prelayer3.counter_y;

                        // On the top prelayer outside world mode, preterrain stays as set before
                        // the call and no rotation applies. Otherwise the first terrain containing
                        // the point is used, and points outside every terrain are skipped.
                        if (!generate_world_mode && prelayer3.index <= 0){ }
                        else
                        {
                            bool stop = true;

                            for (int i = 0; i < terrains.Count; i++)
                            {
                                if (terrains[i].rect.Contains(new Vector2(counter_x, counter_y)))
                                {
                                    stop = false;
                                    preterrain = terrains[i];
                                    break;
                                }
                            }

                            if (stop) continue;

                            if (prelayer3.prearea.rotation_active)
                            {
                                // The rotation is applied after the terrain lookup, so the tile is
                                // chosen from the unrotated point.
                                Vector2 coords = calc_rotation_pixel(counter_x, counter_y, prelayer3.prearea.center.x, prelayer3.prearea.center.y, prelayer3.prearea.rotation.y);
                                counter_x = coords.x;
                                counter_y = coords.y;
                            }
                        }                        
                        

                        local_x = counter_x - preterrain.rect.x;
                        local_y = counter_y - preterrain.rect.y;

                        local_x_rot = (counter_x - preterrain.rect.x);
                        local_y_rot = (counter_y - preterrain.rect.y);

                        // The height is normalised by terrain height before strength and level are
                        // applied. A sample of 50 on a 200-high terrain gives 0.25.
                        if (settings.showTerrains)
                        {
                            degree = calc_terrain_angle(preterrain, local_x_rot, local_y_rot, settings.smooth_angle) * settings.global_degree_strength + settings.global_degree_level;                      
                            height = (preterrain.terrain.terrainData.GetHeight((int)(local_x_rot / preterrain.heightmap_conversion.x), (int)(local_y_rot / preterrain.heightmap_conversion.y)) / preterrain.size.y) * settings.global_height_strength + settings.global_height_level;
                        }

                        // This is drawn before any position seeding below, so it does not repeat
                        // per position.
                        random_range = UnityEngine.Random.Range(0.0f, 1000f);

                        int layer_subcounter;
                        for (layer_subcounter = 0; layer_subcounter < prelayer3.layer.Count; layer_subcounter++)
                        {
                            current_layer = prelayer3.layer[layer_subcounter];

                            filter_value = 0.0f;
                            filter_strength = 1.0f;

                            layer_x = local_x_rot;
                            layer_y = local_y_rot;
                        }

                        for (int i = 0; i < current_layer.prefilter.filter_index.Count; i++)
                        { 
                            calc_filter_value(filter[current_layer.prefilter.filter_index[i]], counter_y, counter_x);
                        }

                        // A point whose combined strength is zero or less is skipped before any
                        // random draw.
                        if (subfilter_value * current_layer.strength * filter_strength <= 0) continue;

                            // The curve maps filter_value to a fraction of the object list. A
                            // curve value of 0.5 with 4 objects picks index 2.
                            int item_index = (int)(current_layer.object_output.object_value.curve.Evaluate(filter_value) * current_layer.object_output.@object.Count);
                            object_class preobject = current_layer.object_output.@object[item_index];

                            // Seeding from the point makes the same spot give the same random
                            // results on every run. Example: seed 100, y 3, x 4 and layer 0 give
                            // 90 + 12 = 102.
                            if (current_layer.positionSeed)
                            {
                                if (counter_y == 0 || counter_x == 0)
                                {
                                    // A zero coordinate would zero the product, so both axes are
                                    // offset by 1, and each layer adds 10,000,000. x 0 and y 5 on
                                    // layer 0 give 90 + 6 + 10,000,000.
                                    UnityEngine.Random.seed = (int)(seed - 10 + (counter_y + 1) * (counter_x + 1) + 10000000 * (layer_subcounter + 1));
                                }
                                else
                                {
                                    UnityEngine.Random.seed = (int)(seed - 10 + counter_y * counter_x * (layer_subcounter + 1));
                                }
                            }  

                                // The combined strength acts as the placement chance: 0.3 places
                                // about 30% of points.
                                random_range2 = UnityEngine.Random.Range(0.0f, 1.0f);
                                if (random_range2 > subfilter_value * current_layer.strength * filter_strength) continue;
  
                            place = true;

                            Quaternion rotation = Quaternion.identity;

                            position = new Vector3(counter_x , 0, counter_y);                        

                            Vector3 placement = preobject.position_start;
                            Vector3 placement_end = preobject.position_end;
                            Vector3 random_placement = new Vector3();

                            Vector3 normal = new Vector3(0, 1, 0);

                            // A random offset is taken inside the object's start/end box on each
                            // axis.
                            random_placement.x = UnityEngine.Random.Range(placement.x, placement_end.x);
                            random_placement.y = UnityEngine.Random.Range(placement.y, placement_end.y);
                            random_placement.z = UnityEngine.Random.Range(placement.z, placement_end.z);

                            if (preobject.random_position)
                            {
                                // The jitter is up to one grid step in x and z, which breaks up
                                // the grid pattern.
                                random_placement.x = random_placement.x + UnityEngine.Random.Range(-prelayer3.prearea.step.x, prelayer3.prearea.step.x);
                                random_placement.z = random_placement.z + UnityEngine.Random.Range(-prelayer3.prearea.step.y, prelayer3.prearea.step.y);
                            }                                                     

                            position = position + random_placement;

                            if (preobject.terrain_rotate)
                            {
                                // The normal is sampled at the same point as the height lookup
                                // below.
                                normal = preterrain.terrain.terrainData.GetInterpolatedNormal((local_x_rot + random_placement.x) / preterrain.size.x ,
                                                                                                     (local_y_rot + random_placement.z) / preterrain.size.z);
                                
                                // Scaling the normal's x and z by 2/3 softens the tilt. (0.6, 0.8,
                                // 0) becomes (0.4, 0.8, 0), and FromToRotation does not need a
                                // unit vector.
                                normal.x = normal.x / 3 * 2;
                                normal.z = normal.z / 3 * 2;

                                rotation = Quaternion.FromToRotation(Vector3.up, normal);
                            }

                            // The order is terrain tilt, then random x, y and z turns about the
                            // local axes, and last the parent rotation.
                            rotation = rotation * Quaternion.AngleAxis(UnityEngine.Random.Range(preobject.rotation_start.x, preobject.rotation_end.x), Vector3.right);
                            rotation = rotation * Quaternion.AngleAxis(UnityEngine.Random.Range(preobject.rotation_start.y, preobject.rotation_end.y), Vector3.up);
                            rotation = rotation * Quaternion.AngleAxis(UnityEngine.Random.Range(preobject.rotation_start.z, preobject.rotation_end.z), Vector3.forward);
                            rotation = rotation * Quaternion.Euler(preobject.parent_rotation);
                            
                            if (preobject.terrain_height)
                            {
                                // The normalised 0-1 coordinates include the random x/z offset.
                                // The result is local to the terrain, so the terrain's world y and
                                // the random y are added.
                                height_interpolated = preterrain.terrain.terrainData.GetInterpolatedHeight((local_x_rot + random_placement.x) / preterrain.size.x,
                                                                                                                  (local_y_rot + random_placement.z) / preterrain.size.z);

                                position.y = height_interpolated + preterrain.terrain.transform.position.y + random_placement.y;
                            }

                            // Y and Z scale follow X. percent is how far X landed in its range.
                            // unlink_y and unlink_z widen the allowed band around that point,
                            // clamped to start/end. For example, X range 1..3 giving 2 makes
                            // percent 0.5. With Y range 1..5 and unlink_y 0, Y is exactly 3. A
                            // zero X range gives percent 0.
                            float range_x = (preobject.scale_end.x - preobject.scale_start.x);
                           
                            scale.x = UnityEngine.Random.Range(preobject.scale_start.x, preobject.scale_end.x);

                            float scale_x_offset = scale.x - preobject.scale_start.x;
                            float percent = range_x == 0 ? 0 : (scale_x_offset / range_x);

                            float range_y = preobject.scale_end.y - preobject.scale_start.y;
                            // Example with unlink: X 1..3 giving 2 makes the offset 1. With Y 1..5
                            // and unlink_y 0.5, the Y band is 2.5..3.5.
                            float scale_y_min = range_y * percent - (preobject.unlink_y * scale_x_offset) + preobject.scale_start.y;

                            if (scale_y_min < preobject.scale_start.y) scale_y_min = preobject.scale_start.y;
                            
                            float scale_y_max = range_y * percent + (preobject.unlink_y * scale_x_offset) + preobject.scale_start.y;

                            if (scale_y_max > preobject.scale_end.y) scale_y_max = preobject.scale_end.y;

                            scale.y = UnityEngine.Random.Range(scale_y_min, scale_y_max);


                            float range_z = (preobject.scale_end.z - preobject.scale_start.z);
                            float scale_z_min = range_z * percent - (preobject.unlink_z * scale_x_offset) + preobject.scale_start.z;

                            if (scale_z_min < preobject.scale_start.z) scale_z_min = preobject.scale_start.z;

                            float scale_z_max = range_z * percent + (preobject.unlink_z * scale_x_offset) + preobject.scale_start.z;

                            if (scale_z_max > preobject.scale_end.z) scale_z_max = preobject.scale_end.z;
                            
                            scale.z = UnityEngine.Random.Range(scale_z_min, scale_z_max);

                            if (preobject.raycast)
                            {
                                // The sphere starts cast_height above the point. The hit's layer
                                // becomes a bit, so layer 8 gives 256, and y snaps only when that
                                // bit is in layerMask.
                                if (Physics.SphereCast(position + new Vector3(0, preobject.cast_height, 0), preobject.ray_radius, preobject.ray_direction, out hit, preobject.ray_length))
                                {
                                    layerHit = (int)Mathf.Pow(2, hit.transform.gameObject.layer);
                                    if ((layerHit & preobject.layerMask) != 0)
                                    {
                                            position.y = hit.point.y;
                                    }
                                }
                            }

                            // This uses scale before the output scale below is applied.
                            if (preobject.pivot_center) position.y = position.y + scale.y / 2;

                            scale *= current_layer.object_output.scale;

                            if (!place) continue;

                        preobject.placed++;
                            preobject.placed_prelayer++;
                            current_layer.object_output.placed = current_layer.object_output.placed + 1;
                            row_object_count = row_object_count + 1;

                            // A placed object that owns an active prelayer starts a nested pass.
                            // The parent's resume point is saved first, one step past this point,
                            // or at the next row when the row is finished.
                            if (preobject.prelayer_created && prelayers[preobject.prelayer_index].prearea.active)
                            {
                            set_object_child(preobject, rotation.eulerAngles);

                            prelayer3.x += prelayer3.prearea.step.x;

                            prelayer3.y = prelayer3.counter_y;

                            if (prelayer3.x <= prelayer.prearea.area.xMax)
                            {
                                prelayer3.break_x_value = prelayer3.x - prelayer3.prearea.area.x;
                            }
                            else
                            {
                                prelayer3.y -= prelayer3.prearea.step.y;

                                prelayer3.break_x_value = 0;
                            }

                            // The child's stored area is scaled by the object scale and moved to
                            // the object. With area_old x -5 and width 10, scale.x 2 and
                            // position.x 100, it becomes x 90 and width 20.
                            prelayer_stack.Add(preobject.prelayer_index);
                            prelayer = prelayers[preobject.prelayer_index];
                            prelayer.prearea.area.x = position.x + prelayer.prearea.area_old.x * scale.x;
                            prelayer.prearea.area.y = position.z + prelayer.prearea.area_old.y * scale.z;

                            prelayer.prearea.area.width = prelayer.prearea.area_old.width * scale.x;
                            prelayer.prearea.area.height = prelayer.prearea.area_old.height * scale.z;

                            // A nonzero quaternion y component passes the full euler rotation to
                            // the child and switches its rotation on.
                            if (rotation.y != 0)
                            {
                                prelayer.prearea.rotation = rotation.eulerAngles;
                                prelayer.prearea.rotation_active = true;
                            }

                            // Both steps become half the diagonal of the stored step: (2, 2) gives
                            // √8 / 2 ≈ 1.414.
                            prelayer.prearea.step.y = Mathf.Sqrt(Mathf.Pow(prelayer.prearea.step_old.x, 2) + Mathf.Pow(prelayer.prearea.step_old.y, 2)) / 2;
                            prelayer.prearea.step.x = prelayer.prearea.step.y;
                            prelayer.prearea.center = new Vector2(position.x, position.z);

                            // The child starts at its top row, and the caller handles it after
                            // code 3.
                            prelayer.y = prelayer.prearea.area.yMax;

                            return 3;
                        }
                    }

                    // The row is done, so the next one starts at its beginning.
                    prelayer3.break_x_value = 0;
                    // The batch advances one row with the prelayer field's step.
                    prelayer3.counter_y -= prelayer.prearea.step.y;
                }
                else
                {
                    // A finished nested area is popped, and the prelayer field returns to its
                    // parent. The parent resumes from its saved y and break_x_value.
                    if (prelayer_stack.Count > 1)
                    {
                        prelayer_stack.RemoveAt(prelayer_stack.Count - 1);
                        prelayer = prelayers[prelayer_stack[prelayer_stack.Count - 1]];

                        generate_error = false;
                        return 2;
                    }
                    else
                    {
                        // The top-level area is finished. World mode applies all terrains and
                        // stops. Otherwise the next tile is started, or generateDone is set when
                        // find_terrain(false) finds none.
                        if (generate_world_mode)
                        {
                            generate = false;

                            for (int i = 0; i < terrains.Count; i++)
                            {
                                terrain_apply(terrains[i]);
                            }
                        }

                        generate_time = (Time.realtimeSinceStartup - generate_time_start);

                        if (generate)
                        {
                            prelayer3.count_terrain++;
                            // This moves on to the next active tile, through find_terrain(bool).
                            if (find_terrain(false))
                            {
                                preterrain = terrains[prelayer3.count_terrain];
                                generate_terrain_start();
                            }
                            else
                            {
                                generate = false;
                                generateDone = true;
                            }                            
                        }

                        generate_error = false;
                        return 2;
                    }            
                }
        } 

        // Moves y past the rows handled in this call so that the next call continues below them.
        prelayer3.y -= ((generate_speed+1) * prelayer.prearea.step.y);
        generate_time = (Time.realtimeSinceStartup - generate_time_start);
        return 1;
    }

    /// <summary>
    /// Validates every terrain, active or not, before creating any GameObject, so an error message
    /// leaves the scene unchanged. It then builds meshes and afterwards fills their normals and
    /// tangents.
    /// </summary>
    public virtual string convert_terrains_to_mesh()
    {
            List<vertex_class> vertices = new List<vertex_class>();
            int width = 0;
            int width_squared = 0;
            int count = 0;

            List<Mesh> meshes = new List<Mesh>();
            terrain_class t = terrains[0];
            Vector3 terrainsize = new Vector3(), offset = new Vector3();

            for (int pc = 0; pc < terrains.Count; pc++)
            {
                if (!terrains[pc].terrain) return "All terrains must be assigned";
                if (!terrains[pc].terrain.terrainData) return "All terrainData's must be assigned";
                // 129 × 129 = 16,641 vertices. 257 × 257 = 66,049 would exceed the 65,535 vertices
                // a default 16-bit index mesh holds.
                if (terrains[pc].terrain.terrainData.heightmapResolution > 129) return "Can only convert 33, 65 and 129 heightmap resolution at the moment";
                if (terrains[pc].active) count = count + 1;
            }

            if (count == 0) return "Please activate at least 1 terrain";
            count = 0;

            GameObject parent = new GameObject();
            parent.name = "Terrains Mesh";

            for (int pc = 0; pc < terrains.Count; pc++)
            {
                // An inactive terrain keeps an empty entry, so the list follows the terrains' order.
                vertices.Add(new vertex_class());
                if (terrains[pc].active)
                {
                    width = terrains[pc].terrain.terrainData.heightmapResolution;

                    // Spacing and size come from terrains[0] for every tile, so all tiles are
                    // expected to share size and resolution.
                    terrainsize = t.terrain.terrainData.size;
                    offset.x = terrainsize.x / (width-1);
                    offset.z = t.terrain.terrainData.size.z / (width - 1);
                    offset.y = t.terrain.terrainData.size.y;

                    // index is later used to look up this terrain's vertex list, which is built in
                    // the terrains' order.
                    terrains[pc].index = pc;

                    meshes.Add(convert_terrain_to_mesh(terrains[pc], parent));
                    // meshes holds only active terrains, so count is its index while pc indexes
                    // vertices.
                    vertices[pc].vertices = meshes[count].vertices;

                    count++;
                }
            }            

            // Normals and tangents: calc_normal inside each tile, the border methods on its edges
            // with the vertices of the tiles around it.
            set_terrains_neighbor();
            count = 0;
            // This skips inactive terrains in the same order as the build loop, so count lines up
            // with meshes again.
            for (int pc = 0; pc < terrains.Count; pc++)
            {
                if (!terrains[pc].active) continue;
                width = terrains[pc].terrain.terrainData.heightmapResolution;
                width_squared = width * width;
                Vector3[] normals = new Vector3[width_squared];
                Vector4[] tangents = new Vector4[width_squared];
                for (int i = 0; i < width_squared; i++)
                {
                    // y is tested before x, so corner vertices go to the top or bottom methods.
                    // With width 5, i = 7 is x 2, y 1, an interior point.
                    int x = i % width, y = i / width;
                    normal_class normal;
                    if (y == 0) normal = calc_normal_border_bottom(terrains[pc], offset.x, vertices, x, width, terrainsize);
                    else if (y == width - 1) normal = calc_normal_border_top(terrains[pc], offset.x, vertices, x, width, terrainsize);
                    else if (x == 0) normal = calc_normal_border_left(terrains[pc], offset.x, vertices, y, width, terrainsize);
                    else if (x == width - 1) normal = calc_normal_border_right(terrains[pc], offset.x, vertices, y, width, terrainsize);
                    else normal = calc_normal(offset.x, vertices[pc], i, width);
                    normals[i] = normal.normal;
                    tangents[i] = normal.tangent;
                }
                meshes[count].normals = normals;
                meshes[count].tangents = tangents;
                count++;
            }

            return ("Converting " + 0 + " terrains to meshes done");
    }   

    /// <summary>
    /// Builds a row-major grid of vertices with two triangles per cell, under a new child of parent
    /// placed at the terrain's position. It returns null when no terrain or terrainData is
    /// assigned.
    /// </summary>
    public virtual Mesh convert_terrain_to_mesh(terrain_class preterrain1, GameObject parent)
     {
        if (preterrain1.terrain && preterrain1.terrain.terrainData)
        {
            int resolution = preterrain1.terrain.terrainData.heightmapResolution;
            int verticesSize = resolution * resolution;
            Vector3[] vertices = new Vector3[verticesSize];
            int counter = 0;
            Vector2[] uv = new Vector2[vertices.Length];

            float offsetX = (preterrain1.terrain.terrainData.size.x / ((float)resolution - 1));
            float offsetZ = (preterrain1.terrain.terrainData.size.z / ((float)resolution - 1));

            int x;
            int y;

            //calculate heights
            for (y = 0; y < resolution; y++)
            {
                for (x = 0; x < resolution; x++)
                {
                    // Heightmap column x and row y map to local x and z, with the height in
                    // terrain units.
                    vertices[counter] = new Vector3(x * offsetX, preterrain1.terrain.terrainData.GetHeight(x, y), y * offsetZ);
                    // u = x / resolution, so with resolution 33 the last column has u = 32/33 ≈
                    // 0.97.
                    uv[counter++] = new Vector2(x * 1.0f / resolution, y * 1.0f / resolution);
                }
            }

            // Six entries are reserved per vertex, while the loops fill six per cell over
            // (resolution-1)² cells.
            int[] triangles = new int[vertices.Length * 2 * 3];
            int tCounter = 0;
            int square = 0;

            //calculate triangle strips
            for (y = 0; y < resolution - 1; y++)
            {
                for (x = 0; x < resolution - 1; x++)
                {
                    // This is the cell's lower-left vertex. For resolution 33, cell (0, 0) gives
                    // triangles 1, 0, 33 and 1, 33, 34.
                    square = (y * resolution) + x;

                    triangles[tCounter++] = square + 1;
                    triangles[tCounter++] = square;
                    triangles[tCounter++] = square + resolution;

                    triangles[tCounter++] = square + 1;
                    triangles[tCounter++] = square + resolution;
                    triangles[tCounter++] = square + resolution + 1;
                }
            }

            GameObject go = new GameObject();
            go.transform.position = preterrain1.terrain.transform.position;
            go.transform.parent = parent.transform;
            go.name = preterrain1.name;

            Mesh mesh = new Mesh();
            MeshFilter filter = (MeshFilter)go.AddComponent(typeof(MeshFilter));
            MeshRenderer renderer = (MeshRenderer)go.AddComponent(typeof(MeshRenderer));
            renderer.material = settings.mesh_material;
            filter.mesh = mesh;
            mesh.vertices = vertices;
            mesh.triangles = triangles;
            mesh.uv = uv;

            return mesh;
        }
        else return null;

    }

   /// <summary>
   /// Sums cross products of the eight neighbour pairs around an interior vertex to get its normal.
   /// pos must not be on any border, since it reads pos ± resolution ± 1.
   /// </summary>
   public virtual normal_class calc_normal(float space, vertex_class vertex, int pos, int resolution)
    {
        normal_class return_value = new normal_class();

        Vector3 P1;

        Vector3 TL = new Vector3();
        Vector3 T = new Vector3();
        Vector3 TR = new Vector3();
        Vector3 L = new Vector3();
        Vector3 R = new Vector3();
        Vector3 BL = new Vector3();
        Vector3 B = new Vector3();
        Vector3 BR = new Vector3();

        Vector4 Result;
        float left_height = 0;
        float right_height = 0;       

        P1 = vertex.vertices[pos];

        TL = vertex.vertices[pos - resolution - 1];
        T = vertex.vertices[pos - resolution];
        TR = vertex.vertices[pos - resolution + 1];
        L = vertex.vertices[pos - 1];
        R = vertex.vertices[pos + 1];
        BL = vertex.vertices[pos + resolution - 1];
        B = vertex.vertices[pos + resolution];
        BR = vertex.vertices[pos + resolution + 1];
        
        // On flat ground with spacing 2, this first product is (0, -4, 0), so the turned result is
        // (0, 1, 0).
        Vector3 FinalNormal = Vector3.Cross(TL - P1, T - P1);

        FinalNormal = FinalNormal + Vector3.Cross(T - P1, TR - P1);
        FinalNormal = FinalNormal + Vector3.Cross(L - P1, TL - P1);
        FinalNormal = FinalNormal + Vector3.Cross(TR - P1, R - P1);
        FinalNormal = FinalNormal + Vector3.Cross(BL - P1, L - P1);
        FinalNormal = FinalNormal + Vector3.Cross(R - P1, BR - P1);
        FinalNormal = FinalNormal + Vector3.Cross(B - P1, BL - P1);
        FinalNormal = FinalNormal + Vector3.Cross(BR - P1, B - P1);

        // Dividing by 8 does not change the direction, and normalized gives unit length.
        FinalNormal = (FinalNormal) / 8;
        FinalNormal = FinalNormal.normalized;

        // The faces' winding makes the sum point down, so the whole vector is turned.
        FinalNormal = -FinalNormal;

        return_value.normal = FinalNormal;

        left_height = vertex.vertices[pos - 1].y;
        right_height = vertex.vertices[pos + 1].y;

        // The tangent follows the surface in +x, using the height difference between the left and
        // right neighbours two steps apart; w = -1 makes the bitangent run along +z.
        Result = new Vector4(2 * space, (right_height - left_height), 0.0f, 0.0f).normalized - new Vector4(0, 0, 0, 1);
        return_value.tangent = Result;

        return return_value;
    }

    /// <summary>
    /// Computes the normal for a column-0 vertex, where the left neighbours come from the tile to
    /// the left. Only y from 1 to resolution-2 reaches here, so the T and B reads stay inside the
    /// tile.
    /// </summary>
    public virtual normal_class calc_normal_border_left(terrain_class preterrain1, float space, List<vertex_class> vertex, int y, int resolution, Vector3 size)
    {
        normal_class return_value = new normal_class();

        Vector3 P1;

        Vector3 TL = new Vector3();
        Vector3 T = new Vector3();
        Vector3 TR = new Vector3();
        Vector3 L = new Vector3();
        Vector3 R = new Vector3();
        Vector3 BL = new Vector3();
        Vector3 B = new Vector3();
        Vector3 BR = new Vector3();

        bool top = true;
        bool top_left = true;
        bool top_right = true;
        bool left = true;
        bool bottom = true;
        bool bottom_left = true;
        bool bottom_right = true;

        Vector3 FinalNormal = Vector3.zero;

        Vector4 Result;
        float left_height = 0;
        float right_height = 0;

        // vertex is indexed by the list position stored in index during the build loop.
        P1 = vertex[preterrain1.index].vertices[y * resolution];

        if(preterrain1.neighbor.left > -1)
        {
            // Column resolution-2 is used because column resolution-1 of the left tile duplicates
            // this column. Subtracting size.x places it in this tile's frame. With resolution 33
            // and y 5, TL is index 31 + 4 * 33 = 163.
            TL = vertex[preterrain1.neighbor.left].vertices[(resolution - 2) + ((y - 1) * resolution)] - new Vector3(size.x, 0, 0);
            L = vertex[preterrain1.neighbor.left].vertices[(resolution - 2) + ((y) * resolution)] - new Vector3(size.x, 0, 0);
            BL = vertex[preterrain1.neighbor.left].vertices[(resolution - 2) + ((y + 1) * resolution)] - new Vector3(size.x, 0, 0);
        }
        else
        {
            top_left = false;
            left = false;
            bottom_left = false;
        }

        T = vertex[preterrain1.index].vertices[(y - 1) * resolution];
        TR = vertex[preterrain1.index].vertices[1 + (y - 1) * resolution];
        B = vertex[preterrain1.index].vertices[(y + 1) * resolution];
        BR = vertex[preterrain1.index].vertices[1 + (y + 1) * resolution];
        R = vertex[preterrain1.index].vertices[1 + (y) * resolution];

        // counter keeps the average over only the pairs that exist. The right-side flags are never
        // cleared, so it is at least 4.
        int counter = 0;

        if (top_left && top)
        {
            FinalNormal = Vector3.Cross(TL - P1, T - P1);
            counter++;
        }

        if (top && top_right)
        {
            FinalNormal += Vector3.Cross(T - P1, TR - P1);
            counter++;
        }

        if (left && top_left)
        {
            FinalNormal += Vector3.Cross(L - P1, TL - P1);
            counter++;
        }

        if (top_right)
        {            
            FinalNormal += Vector3.Cross(TR - P1, R - P1);
            counter++;
        }

        if (bottom_left && left)
        {
            FinalNormal += Vector3.Cross(BL - P1, L - P1);
            counter++;
        }

        if (bottom_right)
        {
            FinalNormal += Vector3.Cross(R - P1, BR - P1);
            counter++;
        }

        if (bottom_left && bottom)
        {
            FinalNormal += Vector3.Cross(B - P1, BL - P1);
            counter++;
        }

        if (bottom && bottom_right)
        {
            FinalNormal += Vector3.Cross(BR - P1, B - P1);
            counter++;
        }



        FinalNormal = FinalNormal / counter;
        FinalNormal = FinalNormal.normalized;

        FinalNormal = -FinalNormal;

        return_value.normal = FinalNormal;

        // Without a left tile, the tangent uses the vertex's own height on the left.
        if (left == true) left_height = L.y;
        else left_height = P1.y;

        right_height = R.y;

        // Without a left tile the difference spans one step.
        Result = new Vector4((left ? 2 : 1) * space, (right_height - left_height), 0.0f, 0.0f).normalized - new Vector4(0, 0, 0, 1);

        return_value.tangent = Result;

        return return_value;
    }
}

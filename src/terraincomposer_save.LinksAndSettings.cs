/*
 * Provides helpers for a terrain generator's stored setup. It includes spacing tests for placed
 * objects and tracking of which filters and subfilters the layers reference. It also finds the
 * item whose swap_select or copy_select flag is set, converts between resolutions and list
 * indices, and reads Unity terrain settings into terrain_class records. The filter, subfilter and
 * prelayers lists are shared state that refer to one another through integer index lists
 * (filter_index, subfilter_index). Link tracking is meant to run in order: reset_link_* clears the
 * linked flags, search_*_index sets them on referenced entries, and erase_unlinked_* reads them.
 * get_terrain_settings takes its work from tokens in a command string and pulls values from
 * TerrainData.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class terraincomposer_save : MonoBehaviour
{
    /// <summary>
    /// Returns the index of the first placed position within min_distance_rot_x on x and
    /// min_distance_rot_z on z of position, or -1 if none is. The test is an axis-aligned box with
    /// inclusive edges, and height (y) is ignored. Example: position (10,0,10), placed (12,5,7),
    /// limits 3 and 3: |-2|&lt;=3 and |3|&lt;=3, so that index is returned.
    /// </summary>
    public virtual int check_object_rotate(List<Vector3> objects_placed, List<Vector3> objects_placed_rot, Vector3 position, int min_distance_rot_x, int min_distance_rot_z)
    {
        Vector3 p;
        for (var n = 0; n < objects_placed.Count; n++)
        {
            p = position - objects_placed[n];
            // Both axes must pass. With both limits at 0, only an exact x/z match counts.
            if (Mathf.Abs(p.x) <= min_distance_rot_x && Mathf.Abs(p.z) <= min_distance_rot_z) return (n);
        }
        return (-1);
    }

    /// <summary>
    /// Decides whether the object described by object_info may be placed, given the records already
    /// accepted in object_placed_list. On success it appends a new distance_class filled from
    /// object_info and returns true. The list grows by one per accepted object, and later calls
    /// test against it.
    /// </summary>
    public virtual bool check_object_distance(List<distance_class> object_placed_list)
    {
        float distance;
        // Scans from the newest record back. The result is the same in any order; only the point
        // of early exit changes.
        for (var n = object_placed_list.Count - 1; n >= 0; n--)
        {
            distance = Vector3.Distance(object_info.position, object_placed_list[n].position);
            // Rejection needs the gap to be below both objects' min_distance.x, so the smaller of
            // the two minimums governs. Example: new minimum 5, existing minimum 3, distance 4:
            // 4<5 but not 4<3, so placement is allowed. Only the x component of min_distance is
            // used.
            if (distance < object_info.min_distance.x && distance < object_placed_list[n].min_distance.x) return (false);
        }
        // Reached only when no record was too close. The new entry becomes the last one and is
        // filled field by field from object_info.
        object_placed_list.Add(new distance_class());
        object_placed_list[object_placed_list.Count - 1].position = object_info.position;
        object_placed_list[object_placed_list.Count - 1].rotation = object_info.rotation;
        object_placed_list[object_placed_list.Count - 1].min_distance = object_info.min_distance;
        object_placed_list[object_placed_list.Count - 1].min_distance_rotation_group = object_info.min_distance_rotation_group;
        object_placed_list[object_placed_list.Count - 1].distance_rotation = object_info.distance_rotation;
        object_placed_list[object_placed_list.Count - 1].distance_mode = object_info.distance_mode;
        object_placed_list[object_placed_list.Count - 1].rotation_group = object_info.rotation_group;
        return (true);
    }


    //RELINKING RELINKING RELINKING RELINKING RELINKING RELINKING
    //RELINKING RELINKING RELINKING RELINKING RELINKING RELINKING
    //RELINKING RELINKING RELINKING RELINKING RELINKING RELINKING
    public virtual void relink_subfilter_index(int subfilter_index)
    {
        // Finds the first subfilter_index entry, across all filters' presubfilter lists, that
        // equals subfilter.Count (one past the last valid index) and overwrites it with
        // subfilter_index, then stops. Only that single entry changes, and nothing happens if no
        // entry holds that value.
        for (var n = 0; n < filter.Count; n++)
        {
            for (var i = 0; i < filter[n].presubfilter.subfilter_index.Count; i++)
            {
                if (filter[n].presubfilter.subfilter_index[i] == subfilter.Count)
                {
                    filter[n].presubfilter.subfilter_index[i] = subfilter_index;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// One-shot relink for filters: the first filter_index entry equal to filter.Count is replaced
    /// by filter_index. A layer's own prefilter is checked before its trees' prefilters, and
    /// prelayers and layers go in list order. That order decides which entry wins when several hold
    /// filter.Count.
    /// </summary>
    public virtual void relink_filter_index(int filter_index)
    {
        for (var l = 0; l < prelayers.Count; l++)
        {
            for (var n = 0; n < prelayers[l].layer.Count; n++)
            {
                for (var i = 0; i < prelayers[l].layer[n].prefilter.filter_index.Count; i++)
                {
                    if (prelayers[l].layer[n].prefilter.filter_index[i] == filter.Count)
                    {
                        prelayers[l].layer[n].prefilter.filter_index[i] = filter_index;
                        return;
                    }
                }
                for (var i1 = 0; i1 < prelayers[l].layer[n].tree_output.tree.Count; i1++)
                {
                    for (var i = 0; i < prelayers[l].layer[n].tree_output.tree[i1].prefilter.filter_index.Count; i++)
                    {
                        if (prelayers[l].layer[n].tree_output.tree[i1].prefilter.filter_index[i] == filter.Count)
                        {
                            prelayers[l].layer[n].tree_output.tree[i1].prefilter.filter_index[i] = filter_index;
                            return;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reports whether any layer prefilter, or any tree prefilter under any layer, references
    /// filter_index, and on the first hit sets that filter's linked flag. A false result leaves the
    /// flag untouched, so it means unreferenced only if reset_link_filter cleared it beforehand.
    /// </summary>
    public virtual bool search_filter_index(int filter_index)
    {
        for (var l = 0; l < prelayers.Count; l++)
        {
            for (var n = 0; n < prelayers[l].layer.Count; n++)
            {
                for (var i = 0; i < prelayers[l].layer[n].prefilter.filter_index.Count; i++)
                {
                    if (prelayers[l].layer[n].prefilter.filter_index[i] == filter_index)
                    {
                        filter[filter_index].linked = true;
                        return (true);
                    }
                }
                for (var i1 = 0; i1 < prelayers[l].layer[n].tree_output.tree.Count; i1++)
                {
                    for (var i = 0; i < prelayers[l].layer[n].tree_output.tree[i1].prefilter.filter_index.Count; i++)
                    {
                        if (prelayers[l].layer[n].tree_output.tree[i1].prefilter.filter_index[i] == filter_index)
                        {
                            filter[filter_index].linked = true;
                            return (true);
                        }
                    }
                }
            }
        }
        return (false);
    }

    /// <summary>
    /// Subfilter counterpart: true if any filter's presubfilter lists subfilter_index, which marks
    /// that subfilter linked. Every filter is scanned, whether or not it is linked itself.
    /// </summary>
    public virtual bool search_subfilter_index(int subfilter_index)
    {
        for (var n = 0; n < filter.Count; n++)
        {
            for (var i = 0; i < filter[n].presubfilter.subfilter_index.Count; i++)
            {
                if (filter[n].presubfilter.subfilter_index[i] == subfilter_index)
                {
                    subfilter[subfilter_index].linked = true;
                    return (true);
                }
            }
        }
        return (false);
    }

    /// <summary>
    /// Clears linked on every prelayer, so a later marking pass starts from all-unlinked.
    /// </summary>
    public virtual void reset_link_prelayer()
    {
        for (var n = 0; n < prelayers.Count; n++) prelayers[n].linked = false;
    }

    /// <summary>
    /// Clears every filter's linked flag, so that later search_filter_index calls leave true only
    /// on filters they find referenced.
    /// </summary>
    public virtual void reset_link_filter()
    {
        for (var n = 0; n < filter.Count; n++) filter[n].linked = false;
    }

    /// <summary>
    /// Clears every subfilter's linked flag, the starting point for search_subfilter_index.
    /// </summary>
    public virtual void reset_link_subfilter()
    {
        for (var n = 0; n < subfilter.Count; n++) subfilter[n].linked = false;
    }

    //DELETE UNLINKED DELETE UNLINKED DELETE UNLINKED DELETE UNLINKED DELETE UNLINKED DELETE UNLINKED DELETE UNLINKED DELETE UNLINKED
    //DELETE UNLINKED DELETE UNLINKED DELETE UNLINKED DELETE UNLINKED DELETE UNLINKED DELETE UNLINKED DELETE UNLINKED DELETE UNLINKED


    public virtual void erase_unlinked_prelayer(bool erase)
    {
        // Starts at 1, so prelayer 0 is never reported or erased. When erase is false, the pass
        // only logs the indices of unlinked entries.
        for (var n = 1; n < prelayers.Count; n++)
        {
            if (prelayers[n].linked == false)
            {
                if (erase == true)
                {
                    Debug.Log("Erasing unlinked Prelayer -> " + n);
                    erase_prelayer(n);
                    // Steps back so the same index is checked again. If erase_prelayer removed
                    // entry n, the next entry has moved into that slot and would otherwise be
                    // skipped. The loop bound is re-read from prelayers.Count on each pass.
                    n--;
                }
                else
                    Debug.Log("Unlinked Prelayer -> " + n);
            }
        }
    }

    /// <summary>
    /// Unlike the prelayer pass, this starts at 0, so the first filter can be erased too. Logged
    /// indices are positions at the moment of logging, and these shift as earlier entries are
    /// erased.
    /// </summary>
    public virtual void erase_unlinked_filter(bool erase)
    {
        for (var n = 0; n < filter.Count; n++)
        {
            if (filter[n].linked == false)
            {
                if (erase == true)
                {
                    Debug.Log("Erasing unlinked Filter -> " + n);
                    erase_filter_unlinked(n);
                    // Revisits index n for the same reason as in erase_unlinked_prelayer.
                    n--;
                }
                else
                    Debug.Log("Unlinked Filter -> " + n);
            }
        }
    }

    /// <summary>
    /// Same pass over subfilters. Its result depends on the linked flags being fresh from
    /// reset_link_subfilter and search_subfilter_index; stale flags from an earlier pass would
    /// decide what is erased.
    /// </summary>
    public virtual void erase_unlinked_subfilter(bool erase)
    {
        for (var n = 0; n < subfilter.Count; n++)
        {
            if (subfilter[n].linked == false)
            {
                if (erase == true)
                {
                    Debug.Log("Erasing unlinked Subfilter -> " + n);
                    erase_subfilter_unlinked(n);
                    n--;
                }
                else
                    Debug.Log("Unlinked subfilter -> " + n);
            }
        }
    }

    //IMAGE OUTPUT IMAGE OUTPUT IMAGE OUTPUT IMAGE OUTPUT IMAGE OUTPUT

    public virtual void select_image_prelayer()
    {
        // Walks the layers of the single prelayer field (not the prelayers list). It re-rolls the
        // image choice of every filter those layers reference and of those filters' subfilters. A
        // filter referenced by several layers is re-rolled each time it is reached, so its last
        // roll stands.
        for (var n = 0; n < prelayer.layer.Count; n++)
        {
            for (var i = 0; i < prelayer.layer[n].prefilter.filter_index.Count; i++)
            {
                var current_filter1 = filter[prelayer.layer[n].prefilter.filter_index[i]];
                select_image_filter(current_filter1);
                select_image_subfilter(current_filter1);
            }
            // Tree prefilters are visited only when the layer outputs trees; other layers' tree
            // lists are ignored here.
            if (prelayer.layer[n].output == layer_output_enum.tree)
            {
                for (var l = 0; l < prelayer.layer[n].tree_output.tree.Count; l++)
                {
                    for (var i = 0; i < prelayer.layer[n].tree_output.tree[l].prefilter.filter_index.Count; i++)
                    {
                        var current_filter1 = filter[prelayer.layer[n].tree_output.tree[l].prefilter.filter_index[i]];
                        select_image_filter(current_filter1);
                        select_image_subfilter(current_filter1);
                    }
                }
            }
        }
    }

    //SELECT IMAGES
    //SELECT IMAGES
    //SELECT IMAGES
    public virtual void select_image_filter(filter_class current_filter1)
    {
        // Only Image filters in Random list mode get a new image_number. Random.Range with int
        // arguments excludes the maximum, so the result runs from 0 to Count-1; with 3 images it
        // is 0, 1 or 2. With an empty image list, Range(0,0) returns 0.
        if (current_filter1.type == condition_type_enum.Image && current_filter1.preimage.image_list_mode == list_condition_enum.Random) current_filter1.preimage.image_number = UnityEngine.Random.Range(0, current_filter1.preimage.image.Count);
    }

    /// <summary>
    /// Applies the same random image pick to each subfilter the filter's presubfilter lists, looked
    /// up by index into subfilter. The subfilter's own type and mode decide, not the filter's.
    /// </summary>
    public virtual void select_image_subfilter(filter_class current_filter1)
    {
        for (var n = 0; n < current_filter1.presubfilter.subfilter_index.Count; n++)
        {
            var current_subfilter = subfilter[current_filter1.presubfilter.subfilter_index[n]];
            if (current_subfilter.type == condition_type_enum.Image && current_subfilter.preimage.image_list_mode == list_condition_enum.Random)
            {
                current_subfilter.preimage.image_number = UnityEngine.Random.Range(0, current_subfilter.preimage.image.Count);
            }
        }
    }

    //SWAP AND COPY SEARCH SWAP AND COPY SEARCH SWAP AND COPY SEARCH
    //SWAP AND COPY SEARCH SWAP AND COPY SEARCH SWAP AND COPY SEARCH
    //SWAP AND COPY SEARCH SWAP AND COPY SEARCH SWAP AND COPY SEARCH
    public virtual int search_filter_swap()
    {
        // Returns the index of the first filter whose swap_select is set, or -1 when none is.
        // Later flagged filters are ignored.
        for (var l = 0; l < filter.Count; l++)
        {
            if (filter[l].swap_select == true)
            {
                return (l);
            }
        }
        return (-1);
    }

    /// <summary>
    /// Copy counterpart: the first filter with copy_select set, or -1.
    /// </summary>
    public virtual int search_filter_copy()
    {
        for (var l = 0; l < filter.Count; l++)
        {
            if (filter[l].copy_select == true)
            {
                return (l);
            }
        }
        return (-1);
    }

    /// <summary>
    /// The first subfilter flagged for swap, or -1.
    /// </summary>
    public virtual int search_subfilter_swap()
    {
        for (var l = 0; l < subfilter.Count; l++)
        {
            if (subfilter[l].swap_select == true)
            {
                return (l);
            }
        }
        return (-1);
    }

    /// <summary>
    /// The first subfilter flagged for copy. When none is flagged, it also clears
    /// copy_subfilter_select before returning -1, a side effect the filter version lacks.
    /// </summary>
    public virtual int search_subfilter_copy()
    {
        for (var l = 0; l < subfilter.Count; l++)
        {
            if (subfilter[l].copy_select == true)
            {
                return (l);
            }
        }
        copy_subfilter_select = false;
        return (-1);
    }

    /// <summary>
    /// Stores the prelayer and layer indices of the first layer flagged for swap in
    /// swap_prelayer_index and swap_layer_index. If no layer is flagged, both fields keep their
    /// previous values, so these fields alone cannot tell a miss from an earlier hit.
    /// </summary>
    public virtual void search_layer_swap()
    {
        for (var l = 0; l < prelayers.Count; l++)
        {
            for (var n = 0; n < prelayers[l].layer.Count; n++)
            {
                if (prelayers[l].layer[n].swap_select == true)
                {
                    swap_prelayer_index = l;
                    swap_layer_index = n;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Same search for copy_select, writing copy_prelayer_index and copy_layer_index. A miss also
    /// leaves them unchanged.
    /// </summary>
    public virtual void search_layer_copy()
    {
        for (var l = 0; l < prelayers.Count; l++)
        {
            for (var n = 0; n < prelayers[l].layer.Count; n++)
            {
                if (prelayers[l].layer[n].copy_select == true)
                {
                    copy_prelayer_index = l;
                    copy_layer_index = n;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Finds the first description flagged for swap across all prelayers' predescription lists. It
    /// records the prelayer index and the position within that list.
    /// </summary>
    public virtual void search_description_swap()
    {
        for (var l = 0; l < prelayers.Count; l++)
        {
            for (var n = 0; n < prelayers[l].predescription.description.Count; n++)
            {
                if (prelayers[l].predescription.description[n].swap_select == true)
                {
                    swap_description_prelayer_index = l;
                    swap_description_position = n;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Copy version of the description search, filling copy_description_prelayer_index and
    /// copy_description_position.
    /// </summary>
    public virtual void search_description_copy()
    {
        for (var l = 0; l < prelayers.Count; l++)
        {
            for (var n = 0; n < prelayers[l].predescription.description.Count; n++)
            {
                if (prelayers[l].predescription.description[n].copy_select == true)
                {
                    copy_description_prelayer_index = l;
                    copy_description_position = n;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Records the object_output holding the first object flagged for swap, together with the
    /// object's position in it, so the caller gets both the container and the slot. A miss leaves
    /// swap_object_output and swap_object_number as they were.
    /// </summary>
    public virtual void search_object_swap()
    {
        for (var l = 0; l < prelayers.Count; l++)
        {
            for (var n = 0; n < prelayers[l].layer.Count; n++)
            {
                for (var i = 0; i < prelayers[l].layer[n].object_output.@object.Count; i++)
                {
                    if (prelayers[l].layer[n].object_output.@object[i].swap_select == true)
                    {
                        swap_object_output = prelayers[l].layer[n].object_output;
                        swap_object_number = i;
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the first object flagged for copy. When none is flagged, it returns a new
    /// object_class rather than null. That instance belongs to no list, so callers need no null
    /// check, but changes to it reach no layer.
    /// </summary>
    public virtual object_class search_object_copy()
    {

        for (var l = 0; l < prelayers.Count; l++)
        {
            for (var n = 0; n < prelayers[l].layer.Count; n++)
            {
                for (var i = 0; i < prelayers[l].layer[n].object_output.@object.Count; i++)
                {
                    if (prelayers[l].layer[n].object_output.@object[i].copy_select == true)
                    {
                        return (prelayers[l].layer[n].object_output.@object[i]);
                    }
                }
            }
        }
        return (new object_class());
    }

    /// <summary>
    /// Records the tree_output and position of the first tree flagged for swap. A miss leaves
    /// swap_tree_output and swap_tree_position unchanged.
    /// </summary>
    public virtual void search_tree_swap()
    {
        for (var l = 0; l < prelayers.Count; l++)
        {
            for (var n = 0; n < prelayers[l].layer.Count; n++)
            {
                for (var i = 0; i < prelayers[l].layer[n].tree_output.tree.Count; i++)
                {
                    if (prelayers[l].layer[n].tree_output.tree[i].swap_select == true)
                    {
                        swap_tree_output = prelayers[l].layer[n].tree_output;
                        swap_tree_position = i;
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the first tree flagged for copy, or else a new tree_class built from script with
    /// false as its second argument. Like the object version, it never returns null.
    /// </summary>
    public virtual tree_class search_tree_copy()
    {

        for (var l = 0; l < prelayers.Count; l++)
        {
            for (var n = 0; n < prelayers[l].layer.Count; n++)
            {
                for (var i = 0; i < prelayers[l].layer[n].tree_output.tree.Count; i++)
                {
                    if (prelayers[l].layer[n].tree_output.tree[i].copy_select == true)
                    {
                        return (prelayers[l].layer[n].tree_output.tree[i]);
                    }
                }
            }
        }
        return (new tree_class(script, false));
    }

    /// <summary>
    /// Finds the first color range flagged for swap and stores its parent precolor_range and its
    /// position. Search order: for each layer of each prelayer, its color_output ranges and then
    /// its trees' ranges; then filter images, subfilter images, pattern_tool patterns and finally
    /// texture_tool. The first hit in this order wins, and a miss leaves the swap fields unchanged.
    /// </summary>
    public virtual void search_color_range_swap()
    {
        var position1 = 0;
        for (var l = 0; l < prelayers.Count; l++)
        {
            for (var n = 0; n < prelayers[l].layer.Count; n++)
            {
                for (var i = 0; i < prelayers[l].layer[n].color_output.precolor_range.Count; i++)
                {
                    // position1 is shared by all the loops and reset before each list, so every
                    // list is scanned from its start.
                    position1 = 0;
                    for (; position1 < prelayers[l].layer[n].color_output.precolor_range[i].color_range.Count; position1++)
                    {
                        if (prelayers[l].layer[n].color_output.precolor_range[i].color_range[position1].swap_select == true)
                        {
                            swap_precolor_range = prelayers[l].layer[n].color_output.precolor_range[i];
                            swap_color_range_number = position1;
                            return;
                        }
                    }
                }
                for (var i = 0; i < prelayers[l].layer[n].tree_output.tree.Count; i++)
                {
                    position1 = 0;
                    for (; position1 < prelayers[l].layer[n].tree_output.tree[i].precolor_range.color_range.Count; position1++)
                    {
                        if (prelayers[l].layer[n].tree_output.tree[i].precolor_range.color_range[position1].swap_select == true)
                        {
                            swap_precolor_range = prelayers[l].layer[n].tree_output.tree[i].precolor_range;
                            swap_color_range_number = position1;
                            return;
                        }
                    }
                }
            }
        }
        for (var l = 0; l < filter.Count; l++)
        {
            position1 = 0;
            for (; position1 < filter[l].preimage.precolor_range.color_range.Count; position1++)
            {
                if (filter[l].preimage.precolor_range.color_range[position1].swap_select == true)
                {
                    swap_precolor_range = filter[l].preimage.precolor_range;
                    swap_color_range_number = position1;
                    return;
                }
            }
        }
        for (var l = 0; l < subfilter.Count; l++)
        {
            position1 = 0;
            for (; position1 < subfilter[l].preimage.precolor_range.color_range.Count; position1++)
            {
                if (subfilter[l].preimage.precolor_range.color_range[position1].swap_select == true)
                {
                    swap_precolor_range = subfilter[l].preimage.precolor_range;
                    swap_color_range_number = position1;
                    return;
                }
            }
        }
        for (var l = 0; l < pattern_tool.patterns.Count; l++)
        {
            position1 = 0;
            for (; position1 < pattern_tool.patterns[l].precolor_range.color_range.Count; position1++)
            {
                if (pattern_tool.patterns[l].precolor_range.color_range[position1].swap_select == true)
                {
                    swap_precolor_range = pattern_tool.patterns[l].precolor_range;
                    swap_color_range_number = position1;
                    return;
                }
            }
        }
        position1 = 0;
        for (; position1 < texture_tool.precolor_range.color_range.Count; position1++)
        {
            if (texture_tool.precolor_range.color_range[position1].swap_select == true)
            {
                swap_precolor_range = texture_tool.precolor_range;
                swap_color_range_number = position1;
                // Uses break rather than return because this is the last list searched.
                break;
            }
        }
    }

    /// <summary>
    /// Copy counterpart with the same search order as search_color_range_swap. It returns the
    /// flagged color_range_class itself, or a new one when nothing is flagged.
    /// </summary>
    public virtual color_range_class search_color_range_copy()
    {
        var position1 = 0;
        for (var l = 0; l < prelayers.Count; l++)
        {
            for (var n = 0; n < prelayers[l].layer.Count; n++)
            {
                for (var i = 0; i < prelayers[l].layer[n].color_output.precolor_range.Count; i++)
                {
                    position1 = 0;
                    for (; position1 < prelayers[l].layer[n].color_output.precolor_range[i].color_range.Count; position1++)
                    {
                        if (prelayers[l].layer[n].color_output.precolor_range[i].color_range[position1].copy_select == true)
                        {
                            return (prelayers[l].layer[n].color_output.precolor_range[i].color_range[position1]);
                        }
                    }
                }
                for (var i = 0; i < prelayers[l].layer[n].tree_output.tree.Count; i++)
                {
                    position1 = 0;
                    for (; position1 < prelayers[l].layer[n].tree_output.tree[i].precolor_range.color_range.Count; position1++)
                    {
                        if (prelayers[l].layer[n].tree_output.tree[i].precolor_range.color_range[position1].copy_select == true)
                        {
                            return (prelayers[l].layer[n].tree_output.tree[i].precolor_range.color_range[position1]);
                        }
                    }
                }
            }
        }
        for (var l = 0; l < filter.Count; l++)
        {
            position1 = 0;
            for (; position1 < filter[l].preimage.precolor_range.color_range.Count; position1++)
            {
                if (filter[l].preimage.precolor_range.color_range[position1].copy_select == true)
                {
                    return (filter[l].preimage.precolor_range.color_range[position1]);
                }
            }
        }
        for (var l = 0; l < subfilter.Count; l++)
        {
            position1 = 0;
            for (; position1 < subfilter[l].preimage.precolor_range.color_range.Count; position1++)
            {
                if (subfilter[l].preimage.precolor_range.color_range[position1].copy_select == true)
                {
                    return (subfilter[l].preimage.precolor_range.color_range[position1]);
                }
            }
        }
        for (var l = 0; l < pattern_tool.patterns.Count; l++)
        {
            position1 = 0;
            for (; position1 < pattern_tool.patterns[l].precolor_range.color_range.Count; position1++)
            {
                if (pattern_tool.patterns[l].precolor_range.color_range[position1].copy_select == true)
                {
                    return (pattern_tool.patterns[l].precolor_range.color_range[position1]);
                }
            }
        }
        position1 = 0;
        for (; position1 < texture_tool.precolor_range.color_range.Count; position1++)
        {
            if (texture_tool.precolor_range.color_range[position1].copy_select == true)
            {
                return (texture_tool.precolor_range.color_range[position1]);
            }
        }
        return (new color_range_class());
    }

    /// <summary>
    /// Maps a power-of-two resolution from 32 to 4096 to its list index, where index i stands for
    /// 32 shifted left by i; 512 gives 4. Any other value, such as 0 or 500, gives -1.
    /// </summary>
    public virtual int get_import_resolution_to_list(int resolution)
    {
        var resolution_index = -1;
        if (resolution == 32) resolution_index = 0;
        else if (resolution == 64) resolution_index = 1;
        else if (resolution == 128) resolution_index = 2;
        else if (resolution == 256) resolution_index = 3;
        else if (resolution == 512) resolution_index = 4;
        else if (resolution == 1024) resolution_index = 5;
        else if (resolution == 2048) resolution_index = 6;
        else if (resolution == 4096) resolution_index = 7;
        return (resolution_index);
    }

    /// <summary>
    /// Inverse of get_import_resolution_to_list: index 4 gives 512, and indices outside 0 to 7 give
    /// -1. For the eight listed sizes, a round trip returns the input.
    /// </summary>
    public virtual int set_import_resolution_from_list(int resolution_index)
    {
        var resolution = -1;
        if (resolution_index == 0) resolution = 32;
        else if (resolution_index == 1) resolution = 64;
        else if (resolution_index == 2) resolution = 128;
        else if (resolution_index == 3) resolution = 256;
        else if (resolution_index == 4) resolution = 512;
        else if (resolution_index == 5) resolution = 1024;
        else if (resolution_index == 6) resolution = 2048;
        else if (resolution_index == 7) resolution = 4096;
        return (resolution);
    }

    /// <summary>
    /// Turns the terrain's stored resolutions into list indices. The heightmap, splatmap and
    /// basemap lists run from largest at 0 to smallest at 7. The detail-per-patch list runs from
    /// smallest at 0 to largest at 4. A value not in a table leaves the matching _list field
    /// unchanged rather than resetting it.
    /// </summary>
    public virtual void get_terrain_resolution_to_list(terrain_class preterrain1)
    {
        // Heightmap sizes have the form 2^n+1, and index i stands for 2^(12-i)+1, so 513 is index
        // 3. The float comparisons are exact, which holds for values assigned from integer
        // resolutions.
        if (preterrain1.heightmap_resolution == 4097.0f) preterrain1.heightmap_resolution_list = 0;
        else if (preterrain1.heightmap_resolution == 2049.0f) preterrain1.heightmap_resolution_list = 1;
        else if (preterrain1.heightmap_resolution == 1025.0f) preterrain1.heightmap_resolution_list = 2;
        else if (preterrain1.heightmap_resolution == 513.0f) preterrain1.heightmap_resolution_list = 3;
        else if (preterrain1.heightmap_resolution == 257.0f) preterrain1.heightmap_resolution_list = 4;
        else if (preterrain1.heightmap_resolution == 129.0f) preterrain1.heightmap_resolution_list = 5;
        else if (preterrain1.heightmap_resolution == 65.0f) preterrain1.heightmap_resolution_list = 6;
        else if (preterrain1.heightmap_resolution == 33.0f) preterrain1.heightmap_resolution_list = 7;
        // Splatmap and basemap share one table: index i stands for 2048 divided by 2^i, so 256 is
        // index 3.
        if (preterrain1.splatmap_resolution == 2048.0f) preterrain1.splatmap_resolution_list = 0;
        else if (preterrain1.splatmap_resolution == 1024.0f) preterrain1.splatmap_resolution_list = 1;
        else if (preterrain1.splatmap_resolution == 512.0f) preterrain1.splatmap_resolution_list = 2;
        else if (preterrain1.splatmap_resolution == 256.0f) preterrain1.splatmap_resolution_list = 3;
        else if (preterrain1.splatmap_resolution == 128.0f) preterrain1.splatmap_resolution_list = 4;
        else if (preterrain1.splatmap_resolution == 64.0f) preterrain1.splatmap_resolution_list = 5;
        else if (preterrain1.splatmap_resolution == 32.0f) preterrain1.splatmap_resolution_list = 6;
        else if (preterrain1.splatmap_resolution == 16.0f) preterrain1.splatmap_resolution_list = 7;
        if (preterrain1.basemap_resolution == 2048.0f) preterrain1.basemap_resolution_list = 0;
        else if (preterrain1.basemap_resolution == 1024.0f) preterrain1.basemap_resolution_list = 1;
        else if (preterrain1.basemap_resolution == 512.0f) preterrain1.basemap_resolution_list = 2;
        else if (preterrain1.basemap_resolution == 256.0f) preterrain1.basemap_resolution_list = 3;
        else if (preterrain1.basemap_resolution == 128.0f) preterrain1.basemap_resolution_list = 4;
        else if (preterrain1.basemap_resolution == 64.0f) preterrain1.basemap_resolution_list = 5;
        else if (preterrain1.basemap_resolution == 32.0f) preterrain1.basemap_resolution_list = 6;
        else if (preterrain1.basemap_resolution == 16.0f) preterrain1.basemap_resolution_list = 7;
        // Detail per patch runs the other way: index i stands for 8 times 2^i, so 8 is 0 and 128
        // is 4.
        if (preterrain1.detail_resolution_per_patch == 128) preterrain1.detail_resolution_per_patch_list = 4;
        else if (preterrain1.detail_resolution_per_patch == 64) preterrain1.detail_resolution_per_patch_list = 3;
        else if (preterrain1.detail_resolution_per_patch == 32) preterrain1.detail_resolution_per_patch_list = 2;
        else if (preterrain1.detail_resolution_per_patch == 16) preterrain1.detail_resolution_per_patch_list = 1;
        else if (preterrain1.detail_resolution_per_patch == 8) preterrain1.detail_resolution_per_patch_list = 0;
    }

    /// <summary>
    /// Writes resolutions back from the list indices using the same tables as
    /// get_terrain_resolution_to_list. An index outside a table leaves that resolution unchanged.
    /// </summary>
    public virtual void set_terrain_resolution_from_list(terrain_class preterrain1)
    {
        if (preterrain1.heightmap_resolution_list == 0) preterrain1.heightmap_resolution = 4097.0f;
        else if (preterrain1.heightmap_resolution_list == 1) preterrain1.heightmap_resolution = 2049.0f;
        else if (preterrain1.heightmap_resolution_list == 2) preterrain1.heightmap_resolution = 1025.0f;
        else if (preterrain1.heightmap_resolution_list == 3) preterrain1.heightmap_resolution = 513.0f;
        else if (preterrain1.heightmap_resolution_list == 4) preterrain1.heightmap_resolution = 257.0f;
        else if (preterrain1.heightmap_resolution_list == 5) preterrain1.heightmap_resolution = 129.0f;
        else if (preterrain1.heightmap_resolution_list == 6) preterrain1.heightmap_resolution = 65.0f;
        else if (preterrain1.heightmap_resolution_list == 7) preterrain1.heightmap_resolution = 33.0f;
        if (preterrain1.splatmap_resolution_list == 0) preterrain1.splatmap_resolution = 2048.0f;
        else if (preterrain1.splatmap_resolution_list == 1) preterrain1.splatmap_resolution = 1024.0f;
        else if (preterrain1.splatmap_resolution_list == 2) preterrain1.splatmap_resolution = 512.0f;
        else if (preterrain1.splatmap_resolution_list == 3) preterrain1.splatmap_resolution = 256.0f;
        else if (preterrain1.splatmap_resolution_list == 4) preterrain1.splatmap_resolution = 128.0f;
        else if (preterrain1.splatmap_resolution_list == 5) preterrain1.splatmap_resolution = 64.0f;
        else if (preterrain1.splatmap_resolution_list == 6) preterrain1.splatmap_resolution = 32.0f;
        else if (preterrain1.splatmap_resolution_list == 7) preterrain1.splatmap_resolution = 16.0f;
        if (preterrain1.basemap_resolution_list == 0) preterrain1.basemap_resolution = 2048.0f;
        else if (preterrain1.basemap_resolution_list == 1) preterrain1.basemap_resolution = 1024.0f;
        else if (preterrain1.basemap_resolution_list == 2) preterrain1.basemap_resolution = 512.0f;
        else if (preterrain1.basemap_resolution_list == 3) preterrain1.basemap_resolution = 256.0f;
        else if (preterrain1.basemap_resolution_list == 4) preterrain1.basemap_resolution = 128.0f;
        else if (preterrain1.basemap_resolution_list == 5) preterrain1.basemap_resolution = 64.0f;
        else if (preterrain1.basemap_resolution_list == 6) preterrain1.basemap_resolution = 32.0f;
        else if (preterrain1.basemap_resolution_list == 7) preterrain1.basemap_resolution = 16.0f;
        if (preterrain1.detail_resolution_per_patch_list == 0) preterrain1.detail_resolution_per_patch = 8;
        else if (preterrain1.detail_resolution_per_patch_list == 1) preterrain1.detail_resolution_per_patch = 16;
        else if (preterrain1.detail_resolution_per_patch_list == 2) preterrain1.detail_resolution_per_patch = 32;
        else if (preterrain1.detail_resolution_per_patch_list == 3) preterrain1.detail_resolution_per_patch = 64;
        else if (preterrain1.detail_resolution_per_patch_list == 4) preterrain1.detail_resolution_per_patch = 128;
    }

    /// <summary>
    /// Stores each terrain's footprint as seen from above. rect x and y take the transform's world
    /// x and z, and width and height take the TerrainData size on x and z. Example: a terrain at
    /// (1000, 0, 2000) with size (500, 600, 500) gets rect (1000, 2000, 500, 500).
    /// </summary>
    public virtual void get_terrains_position()
    {
        for (var n = 0; n < terrains.Count; n++)
        {
            terrains[n].rect.x = terrains[n].terrain.transform.position.x;
            terrains[n].rect.y = terrains[n].terrain.transform.position.z;
            terrains[n].rect.width = terrains[n].terrain.terrainData.size.x;
            terrains[n].rect.height = terrains[n].terrain.terrainData.size.z;
        }
        // The slice tool's rect is filled the same way, but only when the tool is on and has a
        // terrain assigned.
        if (slice_tool == true && slice_tool_terrain != null)
        {
            slice_tool_rect.x = slice_tool_terrain.transform.position.x;
            slice_tool_rect.y = slice_tool_terrain.transform.position.z;
            slice_tool_rect.width = slice_tool_terrain.terrainData.size.x;
            slice_tool_rect.height = slice_tool_terrain.terrainData.size.z;
        }
    }

    /// <summary>
    /// Sets the editor or runtime basemap distance limit from terrains[0], so the list must not be
    /// empty. With more than one terrain, the limit spans the tile row: tiles.x 4 and size.x 1000
    /// give 4000. A single terrain gives its own width. The cast to int drops any fraction.
    /// </summary>
    public virtual void set_basemap_max(bool editor)
    {
        if (terrains.Count > 1)
        {
            if (editor == true) settings.editor_basemap_distance_max = (int)(terrains[0].tiles.x * terrains[0].size.x);
            else settings.runtime_basemap_distance_max = (int)(terrains[0].tiles.x * terrains[0].size.x);
        }
        else
        {
            if (editor == true) settings.editor_basemap_distance_max = (int)terrains[0].size.x;
            else settings.runtime_basemap_distance_max = (int)terrains[0].size.x;
        }
    }

    /// <summary>
    /// For each terrain, reads settings as the command directs and then runs the size
    /// synchronisation check. That check therefore runs even when the command has no size token.
    /// </summary>
    public virtual void get_all_terrain_settings(string command)
    {
        for (var n = 0; n < terrains.Count; n++)
        {
            get_terrain_settings(terrains[n], command);
            check_synchronous_terrain_size(terrains[n]);
        }
    }

    /// <summary>
    /// Reads a terrain's Unity settings into preterrain1 according to tokens found anywhere in
    /// command, such as (siz)(res). The token (all) covers size, resolution and conversion, but not
    /// (fir), (spl), (tre) or (gra). The whole method is skipped when the Terrain or its
    /// TerrainData is missing or destroyed, which Unity's object truth test detects.
    /// </summary>
    public virtual void get_terrain_settings(terrain_class preterrain1, string command)
    {
        if (preterrain1.terrain && preterrain1.terrain.terrainData)
        {
            var siz = false;
            var res = false;
            var con = false;
            var all = false;
            var pre = false;
            var spl = false;
            var tre = false;
            var gra = false;
            // Tokens are substring matches, so order and separators in command do not matter. The
            // (fir) token sets the flag named pre.
            if (command.IndexOf("(siz)") != -1) siz = true;
            if (command.IndexOf("(res)") != -1) res = true;
            if (command.IndexOf("(con)") != -1) con = true;
            if (command.IndexOf("(all)") != -1) all = true;
            if (command.IndexOf("(fir)") != -1) pre = true;
            if (command.IndexOf("(spl)") != -1) spl = true;
            if (command.IndexOf("(tre)") != -1) tre = true;
            if (command.IndexOf("(gra)") != -1) gra = true;
            // The splat count and name are refreshed on every call, whatever the command.
            preterrain1.splat_length = preterrain1.terrain.terrainData.splatPrototypes.Length;
            preterrain1.name = preterrain1.terrain.name;
            if (siz || all)
            {
                preterrain1.size = preterrain1.terrain.terrainData.size;
                check_synchronous_terrain_size(preterrain1);
                // Scale divides size by the heightmap resolution itself, e.g. 1000 / 513 ≈ 1.949
                // per sample. The conversions below divide by resolution minus one instead.
                preterrain1.scale.x = preterrain1.size.x / preterrain1.terrain.terrainData.heightmapResolution;
                preterrain1.scale.y = preterrain1.size.y / preterrain1.terrain.terrainData.heightmapResolution;
                preterrain1.scale.z = preterrain1.size.z / preterrain1.terrain.terrainData.heightmapResolution;
            }
            if (res || all)
            {
                // The raw resolutions are read first, then translated to list indices, then
                // checked for synchronisation. The list step depends on these fields being
                // current.
                preterrain1.heightmap_resolution = preterrain1.terrain.terrainData.heightmapResolution;
                preterrain1.splatmap_resolution = preterrain1.terrain.terrainData.alphamapResolution;
                preterrain1.detail_resolution = preterrain1.terrain.terrainData.detailResolution;
                preterrain1.basemap_resolution = preterrain1.terrain.terrainData.baseMapResolution;
                get_terrain_resolution_to_list(preterrain1);
                check_synchronous_terrain_resolutions(preterrain1);
            }
            if (con || all)
            {
                // Conversions give world units per sample step. There are resolution-1 gaps
                // between resolution samples, so a 1000-wide terrain with heightmap 513 gives
                // 1000/512 = 1.953125. The splat and detail maps use the same formula with their
                // own resolutions.
                preterrain1.heightmap_conversion.x = preterrain1.terrain.terrainData.size.x / (preterrain1.terrain.terrainData.heightmapResolution - 1);
                preterrain1.heightmap_conversion.y = preterrain1.terrain.terrainData.size.z / (preterrain1.terrain.terrainData.heightmapResolution - 1);
                preterrain1.splatmap_conversion.x = preterrain1.terrain.terrainData.size.x / (preterrain1.terrain.terrainData.alphamapResolution - 1);
                preterrain1.splatmap_conversion.y = preterrain1.terrain.terrainData.size.z / (preterrain1.terrain.terrainData.alphamapResolution - 1);
                preterrain1.detailmap_conversion.x = preterrain1.terrain.terrainData.size.x / (preterrain1.terrain.terrainData.detailResolution - 1);
                preterrain1.detailmap_conversion.y = preterrain1.terrain.terrainData.size.z / (preterrain1.terrain.terrainData.detailResolution - 1);
                set_area_resolution(preterrain1, preterrain1.prearea);
            }
            if (pre)
            {
                // (fir) resets the terrain's area and its maximum to the whole terrain, from (0,0)
                // to size x by size z. The resolution text and parameter settings are refreshed
                // after that.
                preterrain1.prearea.area_max = new Rect(0, 0, preterrain1.terrain.terrainData.size.x, preterrain1.terrain.terrainData.size.z);
                preterrain1.prearea.area = preterrain1.prearea.area_max;
                preterrain1.prearea.set_resolution_mode_text();
                get_terrain_parameter_settings(preterrain1);
            }
            // Any token that may change size, resolution or area reapplies the area resolution to
            // the terrain and to every prelayer. With (con), this repeats the call made just
            // above.
            if (siz || all || con || res || pre)
            {
                set_area_resolution(preterrain1, preterrain1.prearea);
                set_area_resolution_prelayers(preterrain1);
            }
            // The area is clipped to the terrain's width and depth on every call. Setting xMax or
            // yMax shrinks the width or height and keeps the left and bottom edges in place.
            if (preterrain1.prearea.area.xMax > preterrain1.terrain.terrainData.size.x) preterrain1.prearea.area.xMax = preterrain1.terrain.terrainData.size.x;
            if (preterrain1.prearea.area.yMax > preterrain1.terrain.terrainData.size.z) preterrain1.prearea.area.yMax = preterrain1.terrain.terrainData.size.z;
            // Splat textures, trees and details are read only when their own token is present,
            // each followed by its synchronisation check.
            if (spl == true)
            {
                get_terrain_splat_textures(preterrain1);
                check_synchronous_terrain_splat_textures(preterrain1);
            }
            if (tre == true)
            {
                get_terrain_trees(preterrain1);
                check_synchronous_terrain_trees(preterrain1);
            }
            if (gra == true)
            {
                get_terrain_details(preterrain1);
                check_synchronous_terrain_detail(preterrain1);
            }
        }
    }

    /// <summary>
    /// Applies set_area_resolution with this terrain to the prearea of every prelayer in the list.
    /// </summary>
    public virtual void set_area_resolution_prelayers(terrain_class preterrain1)
    {
        for (var n = 0; n < prelayers.Count; n++) set_area_resolution(preterrain1, prelayers[n].prearea);
    }

    /// <summary>
    /// Sets a uniform step from object_resolution on both axes and copies it to conversion_step and
    /// resolution. This overload consults no terrain.
    /// </summary>
    public virtual void set_area_resolution(area_class prearea)
    {
        prearea.step.x = object_resolution;
        prearea.step.y = object_resolution;
        prearea.conversion_step = prearea.step;
        prearea.resolution = object_resolution;
    }
}

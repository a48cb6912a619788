/*
 * Editor list operations for a terrain generator component, covering animation curves, filters,
 * subfilters, objects, trees, colour ranges, terrains, meshes and raw height files. Filters and
 * subfilters live in the shared pools `filter` and `subfilter`, and each prefilter or presubfilter
 * holds only integer indices into its pool. Erasing from a pool moves the last entry into the
 * freed slot, removes the tail, and then hands that slot to relink_filter_index or
 * relink_subfilter_index. Objects, trees and colour ranges each keep parallel value and active
 * lists that every insert, erase and swap changes at the same position, followed by calc_value.
 * Raw files are removed the same swap-with-last way, and loop_raw_file then updates the layers
 * that use them.
 */
using UnityEngine;
using System.Collections.Generic; 

public partial class terraincomposer_save : MonoBehaviour
{
	/// <summary>
	/// Inserts a curve at curve_number, shifting later entries up. When copy is false, the new
	/// curve is a flat linear curve from (0,0) to (1,0), and default_curve gets its own
	/// AnimationCurve built from those keys, so editing one does not change the other. When copy is
	/// true, the source is the entry just before the insert point, so curve_number must be at least
	/// 1.
	/// </summary>
	public virtual void add_animation_curve (List<animation_curve_class> precurve_list, int curve_number, bool copy)
	{
		if (!copy) {
			precurve_list.Insert (curve_number, new animation_curve_class ());
			precurve_list [curve_number].curve = AnimationCurve.Linear (0, 0, 1, 0);
			precurve_list [curve_number].default_curve = new AnimationCurve (precurve_list [curve_number].curve.keys);
		} else {
			precurve_list.Insert (curve_number, copy_animation_curve (precurve_list [curve_number - 1]));
		}
	}

	public virtual void erase_animation_curve (List<animation_curve_class> precurve_list, int curve_number)
	{
		// The only guard is against an empty list; curve_number must still be a valid index.
		if (precurve_list.Count > 0) {
			precurve_list.RemoveAt (curve_number);
		}
	}

	public virtual void swap_animation_curve (List<animation_curve_class> curve_list, int curve_number1, int curve_number2)
	{
		var select_curve = curve_list [curve_number1];
		curve_list [curve_number1] = curve_list [curve_number2];
		curve_list [curve_number2] = select_curve;
	}

	/// <summary>
	/// Removes the filter that prefilter lists at position filter_number, both from the shared pool
	/// and from the prefilter's index list. Example: pool of 5, filter_index [1,3], filter_number 0
	/// gives select 1; pool slots 1 and 4 are swapped, slot 4 is removed, filter_index becomes [3],
	/// and relink_filter_index(1) runs for the entry that moved from slot 4 to slot 1.
	/// </summary>
	public virtual void erase_filter (int filter_number, prefilter_class prefilter)
	{
		if (prefilter.filter_index.Count > 0) {
			// Subfilters are erased first, while the pool slot still holds the filter being
			// removed; after the swap below, that slot holds a different filter.
			erase_subfilters (filter [prefilter.filter_index [filter_number]]);
			var select = prefilter.filter_index [filter_number];
			swap_filter2 (select, filter.Count - 1, false);
			filter.RemoveAt (filter.Count - 1);
			prefilter.filter_index.RemoveAt (filter_number);
			relink_filter_index (select);
			prefilter.set_filter_text ();
		}
	}
	
	/// <summary>
	/// Drops only the prefilter's reference at filter_index; the filter stays in the shared pool.
	/// </summary>
	public virtual void erase_filter_reference (prefilter_class prefilter, int filter_index)
	{
		prefilter.filter_index.RemoveAt (filter_index);
		prefilter.set_filter_text ();
	}
	
	/// <summary>
	/// Removes a pool entry by pool position without touching any prefilter's index list, using the
	/// same swap-with-last step as erase_filter.
	/// </summary>
	public virtual void erase_filter_unlinked (int filter_number)
	{
		swap_filter2 (filter_number, filter.Count - 1, false);
		filter.RemoveAt (filter.Count - 1);
		relink_filter_index (filter_number);
	}

	/// <summary>
	/// Swaps the filters stored at the two referenced pool slots. The index lists stay unchanged,
	/// so each prefilter now points at the other's filter. Only filter_index2 is range-checked; if
	/// it is out of range, nothing happens.
	/// </summary>
	public virtual void swap_filter (prefilter_class prefilter1, int filter_index1, prefilter_class prefilter2, int filter_index2)
	{
		if (filter_index2 >= 0 && filter_index2 <= prefilter2.filter_index.Count - 1) {
			var select_filter = filter [prefilter1.filter_index [filter_index1]];
			filter [prefilter1.filter_index [filter_index1]] = filter [prefilter2.filter_index [filter_index2]];
			filter [prefilter2.filter_index [filter_index2]] = select_filter;

			// A red channel below 1.5 means the colour has not been raised yet. Adding 1 to every
			// channel raises it once, for example red 0.8 becomes 1.8, and a second swap leaves it
			// alone.
			if (filter [prefilter1.filter_index [filter_index1]].color_filter [0] < 1.5f) {
				filter [prefilter1.filter_index [filter_index1]].color_filter = filter [prefilter1.filter_index [filter_index1]].color_filter + new Color (1f, 1f, 1f, 1f);
			}
			if (filter [prefilter2.filter_index [filter_index2]].color_filter [0] < 1.5f) {
				filter [prefilter2.filter_index [filter_index2]].color_filter = filter [prefilter2.filter_index [filter_index2]].color_filter + new Color (1f, 1f, 1f, 1f);
			}
		}
	}

	/// <summary>
	/// Swaps two pool entries by pool position. With blink false, as erase_filter uses it, colours
	/// are left unchanged.
	/// </summary>
	public virtual void swap_filter2 (int filter_number1, int filter_number2, bool blink)
	{
		var temp = filter [filter_number1];
		filter [filter_number1] = filter [filter_number2];
		filter [filter_number2] = temp;

		if (blink) {
			if (filter [filter_number1].color_filter [0] < 1.5f) {
				filter [filter_number1].color_filter = filter [filter_number1].color_filter + new Color (1f, 1f, 1f, 1f);
			}
			if (filter [filter_number2].color_filter [0] < 1.5f) {
				filter [filter_number2].color_filter = filter [filter_number2].color_filter + new Color (1f, 1f, 1f, 1f);
			}
		}
	}

	/// <summary>
	/// Swaps two object entries across outputs or within one output, together with their entries in
	/// the parallel object_value.value and object_value.active lists, so each amount and active
	/// flag moves with its object.
	/// </summary>
	public virtual void swap_object (object_output_class object_output1, int object_number1, object_output_class object_output2, int object_number2)
	{
		var select_object = object_output1 .@object [object_number1];
		var select_amount = object_output1.object_value.value [object_number1];
		var select_amount_active = object_output1.object_value.active [object_number1];
		
		object_output1.@object [object_number1] = object_output2.@object [object_number2];
		object_output2.@object [object_number2] = select_object;

		// Swapped objects are marked by lowering red and blue by 0.5 when red is above 0.5, for
		// example (1,1,1,1) becomes (0.5,1,0.5,1). Red then sits at 0.5, so a second swap does not
		// lower it again.
		if (object_output1.@object [object_number1].color_object [0] > .5f) {
			object_output1.@object [object_number1].color_object = object_output1.@object [object_number1].color_object + new Color (-.5f, 0, -.5f, 0);
		}
		if (object_output2.@object [object_number2].color_object [0] > .5f) {
			object_output2.@object [object_number2].color_object = object_output2.@object [object_number2].color_object + new Color (-.5f, 0, -.5f, 0);
		}

		object_output1.object_value.value [object_number1] = object_output2.object_value.value [object_number2];
		object_output2.object_value.value [object_number2] = select_amount;
		
		object_output1.object_value.active [object_number1] = object_output2.object_value.active [object_number2];
		object_output2.object_value.active [object_number2] = select_amount_active;
		// calc_value runs once per distinct output; when both positions are in the same output, a
		// single call covers the change.
		object_output1.object_value.calc_value ();
		
		if (object_output1 != object_output2) {
			object_output2.object_value.calc_value ();
		}
	}
	
	/// <summary>
	/// Works like swap_object on trees, but the mark adds 0.5 to red, green and blue while red is
	/// below 1.5.
	/// </summary>
	public virtual void swap_tree (tree_output_class tree_output1, int tree_number1, tree_output_class tree_output2, int tree_number2)
	{
		var select_tree = tree_output1.tree [tree_number1];
		var select_amount = tree_output1.tree_value.value [tree_number1];
		var select_amount_active = tree_output1.tree_value.active [tree_number1];
		
		tree_output1.tree [tree_number1] = tree_output2.tree [tree_number2];
		tree_output2.tree [tree_number2] = select_tree;
		
		if (tree_output1.tree [tree_number1].color_tree [0] < 1.5f) {
			tree_output1.tree [tree_number1].color_tree = tree_output1.tree [tree_number1].color_tree + new Color (.5f, .5f, .5f, 0);
		}
		if (tree_output2.tree [tree_number2].color_tree [0] < 1.5f) {
			tree_output2.tree [tree_number2].color_tree = tree_output2.tree [tree_number2].color_tree + new Color (.5f, .5f, .5f, 0);
		}
		
		tree_output1.tree_value.value [tree_number1] = tree_output2.tree_value.value [tree_number2];
		tree_output2.tree_value.value [tree_number2] = select_amount;
		
		tree_output1.tree_value.active [tree_number1] = tree_output2.tree_value.active [tree_number2];
		tree_output2.tree_value.active [tree_number2] = select_amount_active;
		tree_output1.tree_value.calc_value ();
		
		if (tree_output1 != tree_output2) {
			tree_output2.tree_value.calc_value ();
		}
	}
	
	/// <summary>
	/// Inserts a new object and a value of 50 at the same position, keeping the object list and
	/// object_value aligned.
	/// </summary>
	public virtual void add_object (object_output_class object_output, int object_number)
	{
		object_output.@object.Insert (object_number, new object_class ());
		object_output.object_value.add_value (object_number, 50);
		object_output.set_object_text ();
	}
	
	public virtual void erase_object (object_output_class object_output, int object_number)
	{
		if (object_output.@object.Count > 0) {
			// If this object created a prelayer, that prelayer is erased before the object,
			// because the object holds its prelayer_index.
			if (object_output.@object[object_number].prelayer_created) {
				erase_prelayer(object_output.@object[object_number].prelayer_index);
			}
			object_output.@object.RemoveAt (object_number);
			object_output.object_value.erase_value (object_number);
			object_output.set_object_text ();
		}
	}
	
	/// <summary>
	/// The count is captured first because erase_object shrinks the list. Each pass removes the
	/// current last entry, so no remaining entry is shifted.
	/// </summary>
	public virtual void clear_object (object_output_class object_output)
	{
		var count = object_output.@object.Count;
		for (var i = 0; i < count; i++) {
			erase_object (object_output, object_output.@object.Count - 1);
		}
	}
	
	/// <summary>
	/// Swaps colour ranges the same way swap_object swaps objects, and also rebuilds each affected
	/// owner's curve through set_precolor_range_curve.
	/// </summary>
	public virtual void swap_color_range (precolor_range_class precolor_range1, int color_range_number1, precolor_range_class precolor_range2, int color_range_number2)
	{
		var select = precolor_range1.color_range [color_range_number1];
		var select_amount = precolor_range1.color_range_value.value [color_range_number1];
		var select_amount_active = precolor_range1.color_range_value.active [color_range_number1];
		
		precolor_range1.color_range [color_range_number1] = precolor_range2.color_range [color_range_number2];
		precolor_range2.color_range [color_range_number2] = select;
		
		if (precolor_range1.color_range [color_range_number1].color_color_range [0] < 1.5f) {
			precolor_range1.color_range [color_range_number1].color_color_range = precolor_range1.color_range [color_range_number1].color_color_range + new Color (1f, 1f, 1f, 1f);
		}
		if (precolor_range2.color_range [color_range_number2].color_color_range [0] < 1.5f) {
			precolor_range2.color_range [color_range_number2].color_color_range = precolor_range2.color_range [color_range_number2].color_color_range + new Color (1f, 1f, 1f, 1f);
		}
		
		precolor_range1.color_range_value.value [color_range_number1] = precolor_range2.color_range_value.value [color_range_number2];
		precolor_range2.color_range_value.value [color_range_number2] = select_amount;
		
		precolor_range1.color_range_value.active [color_range_number1] = precolor_range2.color_range_value.active [color_range_number2];
		precolor_range2.color_range_value.active [color_range_number2] = select_amount_active;
		
		precolor_range1.color_range_value.calc_value ();
		precolor_range1.set_precolor_range_curve ();
		if (precolor_range1 != precolor_range2) {
			precolor_range2.color_range_value.calc_value ();
			precolor_range2.set_precolor_range_curve ();
		}
		// When an owner is in one_color mode, the entry that has just arrived at its position is
		// set to one_color as well.
		if (precolor_range1.one_color) {
			precolor_range1.color_range [color_range_number1].one_color = true;
		}
		if (precolor_range2.one_color) {
			precolor_range2.color_range [color_range_number2].one_color = true;
		}
	}

	/// <summary>
	/// With invert false, every referenced filter takes the prefilter's filters_active value; with
	/// invert true, each filter's own flag is flipped. The same pattern is used by the other
	/// change_* methods below.
	/// </summary>
	public virtual void change_filters_active (prefilter_class prefilter, bool invert)
	{
		for (int n = 0; n < prefilter.filter_index.Count; n++) {
			if (!invert) {
				filter [prefilter.filter_index [n]].active = prefilter.filters_active;
			} else {
				filter [prefilter.filter_index [n]].active = !filter [prefilter.filter_index [n]].active;
			}
		}
	}
	
	public virtual void change_filters_foldout (prefilter_class prefilter, bool invert)
	{
		for (int n = 0; n < prefilter.filter_index.Count; n++) {
			if (!invert) {
				filter [prefilter.filter_index [n]].foldout = prefilter.filters_foldout;
			} else {
				filter [prefilter.filter_index [n]].foldout = !filter [prefilter.filter_index [n]].foldout;
			}
		}
	}
	
	public virtual void change_subfilters_active (presubfilter_class presubfilter, bool invert)
	{
		for (int n = 0; n < presubfilter.subfilter_index.Count; n++) {
			if (!invert) {
				subfilter [presubfilter.subfilter_index [n]].active = presubfilter.subfilters_active;
			} else {
				subfilter [presubfilter.subfilter_index [n]].active = !subfilter [presubfilter.subfilter_index [n]].active;
			}
		}
	}
	
	public virtual void change_subfilters_foldout (presubfilter_class presubfilter, bool invert)
	{
		for (int n = 0; n < presubfilter.subfilter_index.Count; n++) {
			if (!invert) {
				subfilter [presubfilter.subfilter_index [n]].foldout = presubfilter.subfilters_foldout;
			} else {
				subfilter [presubfilter.subfilter_index [n]].foldout = !subfilter [presubfilter.subfilter_index [n]].foldout;
			}
		}
	}

	/// <summary>
	/// Uses the component-wide terrains_active flag as the value to copy when invert is false.
	/// </summary>
	public virtual void change_terrains_active (bool invert)
	{
		for (int n = 0; n < terrains.Count; n++) {
			if (!invert) {
				terrains [n].active = terrains_active;
			} else {
				terrains [n].active = !terrains [n].active;
			}
		}
	}

	public virtual void change_meshes_active (bool invert)
	{
		for (int n = 0; n < meshes.Count; n++) {
			if (!invert) {
				meshes [n].active = meshes_active;
			} else {
				meshes [n].active = !meshes [n].active;
			}
		}
	}

	/// <summary>
	/// Copies terrains_foldout2, not a per-terrain value, when invert is false.
	/// </summary>
	public virtual void change_terrains_foldout (bool invert)
	{
		for (int n = 0; n < terrains.Count; n++) {
			if (!invert) {
				terrains [n].foldout = terrains_foldout2;
			} else {
				terrains [n].foldout = !terrains [n].foldout;
			}
		}
	}

	public virtual void change_meshes_foldout (bool invert)
	{
		for (int n = 0; n < meshes.Count; n++) {
			if (!invert) {
				meshes [n].foldout = meshes_foldout2;
			} else {
				meshes [n].foldout = !meshes [n].foldout;
			}
		}
	}
	
	/// <summary>
	/// After the active flags change, calc_value recomputes the tree values.
	/// </summary>
	public virtual void change_trees_active (tree_output_class tree_output, bool invert)
	{
		for (int n = 0; n < tree_output.tree.Count; n++) {
			if (!invert) {
				tree_output.tree_value.active [n] = tree_output.trees_active;
			} else {
				tree_output.tree_value.active [n] = !tree_output.tree_value.active [n];
			}
		}
		tree_output.tree_value.calc_value ();
	}
	
	public virtual void change_trees_foldout (tree_output_class tree_output, bool invert)
	{
		for (int n = 0; n < tree_output.tree.Count; n++) {
			if (!invert) {
				tree_output.tree [n].foldout = tree_output.trees_foldout;
			} else {
				tree_output.tree [n].foldout = !tree_output.tree [n].foldout;
			}
		}
	}

	public virtual void change_trees_settings_foldout (terrain_class preterrain1, bool invert)
	{
		for (int n = 0; n < preterrain1.treePrototypes.Count; n++) {
			if (!invert) {
				preterrain1.treePrototypes [n].foldout = preterrain1.trees_foldout;
			} else {
				preterrain1.treePrototypes [n].foldout = !preterrain1.treePrototypes [n].foldout;
			}
		}	
	}

	public virtual void change_splats_settings_foldout (terrain_class preterrain1, bool invert)
	{
		for (int n = 0; n < preterrain1.splatPrototypes.Count; n++) {
			if (!invert) {
				preterrain1.splatPrototypes [n].foldout = preterrain1.splats_foldout;
			} else {
				preterrain1.splatPrototypes [n].foldout = !preterrain1.splatPrototypes [n].foldout;
			}
		}	
	}
	
	/// <summary>
	/// Loops over the shared settings.color_splatPrototypes array, but the value copied when invert
	/// is false is the given terrain's splats_foldout.
	/// </summary>
	public virtual void change_color_splats_settings_foldout (terrain_class preterrain1, bool invert)
	{
		for (int n = 0; n < settings.color_splatPrototypes.Length; n++) {
			if (!invert) {
				settings.color_splatPrototypes [n].foldout = preterrain1.splats_foldout;
			} else {
				settings.color_splatPrototypes [n].foldout = !settings.color_splatPrototypes [n].foldout;
			}
		}	
	}
	
	public virtual void change_details_settings_foldout (terrain_class preterrain1, bool invert)
	{
		for (int n = 0; n < preterrain1.detailPrototypes.Count; n++) {
			if (!invert) {
				preterrain1.detailPrototypes [n].foldout = preterrain1.details_foldout;
			} else {
				preterrain1.detailPrototypes [n].foldout = !preterrain1.detailPrototypes [n].foldout;
			}
		}	
	}
	
	/// <summary>
	/// As change_trees_active, calc_value runs after the active flags change.
	/// </summary>
	public virtual void change_objects_active (object_output_class object_output, bool invert)
	{
		for (int n = 0; n < object_output.@object.Count; n++) {
			if (!invert) {
				object_output.object_value.active [n] = object_output.objects_active;
			} else {
				object_output.object_value.active [n] = !object_output.object_value.active [n];
			}
		}
		object_output.object_value.calc_value ();
	}
	
	public virtual void change_objects_foldout (object_output_class object_output, bool invert)
	{
		for (int n = 0; n < object_output.@object.Count; n++) {
			if (!invert) {
				object_output.@object [n].foldout = object_output.objects_foldout;
			} else {
				object_output.@object [n].foldout = !object_output.@object [n].foldout;
			}
		}
	}
	
	/// <summary>
	/// Changes only the active flags; it makes no calc_value or curve call.
	/// </summary>
	public virtual void change_color_ranges_active (precolor_range_class precolor_range, bool invert)
	{
		for (int n = 0; n < precolor_range.color_range.Count; n++) {
			if (!invert) {
				precolor_range.color_range_value.active [n] = precolor_range.color_ranges_active;
			} else {
				precolor_range.color_range_value.active [n] = !precolor_range.color_range_value.active [n];
			}
		}
	}
	
	/// <summary>
	/// Always erases reference 0, since each call removes the first reference and the next one
	/// moves into position 0. The count is captured because the list shrinks.
	/// </summary>
	public virtual void erase_subfilters (filter_class filter)
	{
		var count = filter.presubfilter.subfilter_index.Count;
		for (int i = 0; i < count; i++) {
			erase_subfilter (0, filter.presubfilter);
		}
	}
	
	/// <summary>
	/// The new subfilter is appended at the end of the shared pool, and its pool index is inserted
	/// at subfilter_number in the presubfilter's list. When more than one terrain exists, its image
	/// starts in MultiTerrain mode.
	/// </summary>
	public virtual void add_subfilter (int subfilter_number, presubfilter_class presubfilter)
	{
		subfilter.Add (new subfilter_class ());
		presubfilter.subfilter_index.Insert (subfilter_number, subfilter.Count - 1);
		if (terrains.Count > 1) {
			subfilter [subfilter.Count - 1].preimage.image_mode = image_mode_enum.MultiTerrain;
		}
		presubfilter.set_subfilter_text ();
	}
	
	public virtual void add_line_point (List<line_list_class> line_list, int line_point_number)
	{
		line_list.Insert (line_point_number, new line_list_class ());
	}
	
	public virtual void erase_line_point (List<line_list_class> line_list, int line_point_number)
	{
		line_list.RemoveAt (line_point_number);
	}
	
	/// <summary>
	/// Mirrors erase_filter for subfilters: swap the entry with the pool's last entry, remove the
	/// tail, drop the reference, then relink the slot that now holds the moved entry.
	/// </summary>
	public virtual void erase_subfilter (int subfilter_number, presubfilter_class presubfilter)
	{
		if (presubfilter.subfilter_index.Count > 0) {
			var select = presubfilter.subfilter_index [subfilter_number];
			swap_subfilter2 (select, subfilter.Count - 1, false);
			subfilter.RemoveAt (subfilter.Count - 1);
			presubfilter.subfilter_index.RemoveAt (subfilter_number);
			relink_subfilter_index(select);

			presubfilter.set_subfilter_text();
		}
	}
	
	/// <summary>
	/// Drops only the reference; the subfilter stays in the pool.
	/// </summary>
	public virtual void erase_subfilter_reference (presubfilter_class presubfilter, int subfilter_index)
	{
		presubfilter.subfilter_index.RemoveAt (subfilter_index);
		presubfilter.set_subfilter_text ();
	}
	
	/// <summary>
	/// Removes a subfilter by pool position without touching any presubfilter's index list.
	/// </summary>
	public virtual void erase_subfilter_unlinked (int subfilter_number)
	{
		swap_subfilter2 (subfilter_number, subfilter.Count - 1, false);
		subfilter.RemoveAt (subfilter.Count - 1);
		relink_subfilter_index(subfilter_number);
	}
	
	/// <summary>
	/// Swaps the subfilters at the two referenced pool slots, leaving both index lists unchanged.
	/// Only subfilter_index2 is range-checked.
	/// </summary>
	public virtual void swap_subfilter (presubfilter_class presubfilter1, int subfilter_index1, presubfilter_class presubfilter2, int subfilter_index2)
	{
		if (subfilter_index2 >= 0 && subfilter_index2 <= presubfilter2.subfilter_index.Count - 1) {
			var select_subfilter = subfilter [presubfilter1.subfilter_index [subfilter_index1]];
			subfilter [presubfilter1.subfilter_index [subfilter_index1]] = subfilter [presubfilter2.subfilter_index [subfilter_index2]];
			subfilter [presubfilter2.subfilter_index [subfilter_index2]] = select_subfilter;

			if (subfilter [presubfilter1.subfilter_index [subfilter_index1]].color_subfilter [0] < 1.5f) {
				subfilter [presubfilter1.subfilter_index [subfilter_index1]].color_subfilter = subfilter [presubfilter1.subfilter_index [subfilter_index1]].color_subfilter + new Color (1f, 1f, 1f, 1f);
			}
			if (subfilter [presubfilter2.subfilter_index [subfilter_index2]].color_subfilter [0] < 1.5f) {
				subfilter [presubfilter2.subfilter_index [subfilter_index2]].color_subfilter = subfilter [presubfilter2.subfilter_index [subfilter_index2]].color_subfilter + new Color (1f, 1f, 1f, 1f);
			}
		}
	}
	
	/// <summary>
	/// Swaps two pool entries by pool position. When blink is true, each colour is raised by 1 per
	/// channel unless its red is already at 1.5 or above.
	/// </summary>
	public virtual void swap_subfilter2 (int subfilter_number1, int subfilter_number2, bool blink)
	{
		var temp = subfilter [subfilter_number1];
		subfilter [subfilter_number1] = subfilter [subfilter_number2];
		subfilter [subfilter_number2] = temp;
		
		if (blink) {
			if (subfilter [subfilter_number1].color_subfilter [0] < 1.5f) {
				subfilter [subfilter_number1].color_subfilter = subfilter [subfilter_number1].color_subfilter + new Color (1f, 1f, 1f, 1f);
			}
			if (subfilter [subfilter_number2].color_subfilter [0] < 1.5f) {
				subfilter [subfilter_number2].color_subfilter = subfilter [subfilter_number2].color_subfilter + new Color (1f, 1f, 1f, 1f);
			}
		}
	}

	/// <summary>
	/// Starts a fresh layer setup with one prelayer created as prelayer_class(0, 0). terrains must
	/// hold at least one entry, because the area resolution is taken from terrains[0].
	/// </summary>
	public virtual void new_layers ()
	{
		filter.Clear ();
		subfilter.Clear ();
		prelayers.Clear ();
		// Runs after the pools are cleared, so its curve-text loops find no filters or subfilters.
		reset_swapcopy();
		disable_outputs ();
		prelayers.Add (new prelayer_class (0, 0));
		prelayer = prelayers [0];
		prelayer.prearea.active = false;
		filename = string.Empty;
		set_area_resolution(terrains[0], prelayer.prearea);
		settings.colormap = false;
		count_layers ();
	}

	/// <summary>
	/// Cancels every pending swap or copy selection and sets all filter and subfilter curve labels
	/// back to "Curve".
	/// </summary>
	public virtual void reset_swapcopy ()
	{
		swap_layer_select = false;
		swap_filter_select = false;
		swap_subfilter_select = false;
		swap_object_select = false;
		swap_color_range_select = false;
		swap_description_select = false;
		copy_layer_select = false;
		copy_filter_select = false;
		copy_subfilter_select = false;
		copy_object_select = false;
		copy_color_range_select = false;
		copy_description_select = false;
		
		for (var i = 0; i < filter.Count; i++) { //set text to curve
			for (var j = 0; j < filter[i].precurve_list.Count; j++) {
				filter[i].precurve_list[j].curve_text = "Curve"; 
			}
		}
		for (var i = 0; i < subfilter.Count; i++) { //set text to curve
			for (var j = 0; j < subfilter[i].precurve_list.Count; j++) {
				subfilter[i].precurve_list[j].curve_text = "Curve";
			}
		} 
	}
	
	/// <summary>
	/// Zeroes software_id on the component and on every layer of every prelayer.
	/// </summary>
	public virtual void reset_software_version ()
	{
		software_id = 0;
		for (var i = 0; i < prelayers.Count; i++) {
			for (var j = 0; j < prelayers [i].layer.Count; j++) {
				prelayers[i].layer[j].software_id = 0;
			}
		}
	}

	/// <summary>
	/// Heightmap and colour outputs report 0 entries; splat, tree, grass and object outputs report
	/// their list count; any other output value gives -1.
	/// </summary>
	public virtual int get_output_length (layer_class layer)
	{
		return
			layer.output == layer_output_enum.heightmap ? 0 :
			layer.output == layer_output_enum.color ? 0 :
			layer.output == layer_output_enum.splat ? layer.splat_output.splat.Count :
			layer.output == layer_output_enum.tree ? layer.tree_output.tree.Count :
			layer.output == layer_output_enum.grass ? layer.grass_output.grass.Count :
			layer.output == layer_output_enum.@object ? layer.object_output.@object.Count : -1;
	}
	
	/// <summary>
	/// With disable_view set, view_object_layer is cleared first and then copied through the
	/// chained assignment to the other five flags, so all six start false. Afterwards only the
	/// selected output's flag is turned on.
	/// </summary>
	public virtual void set_view_only_selected (prelayer_class prelayer, layer_output_enum selected, bool disable_view)
	{
		if (disable_view) {
			prelayer.view_object_layer = false;
			prelayer.view_heightmap_layer = prelayer.view_color_layer = prelayer.view_splat_layer = prelayer.view_tree_layer = prelayer.view_grass_layer = prelayer.view_object_layer;
		}
		if (selected == layer_output_enum.heightmap) {
			prelayer.view_heightmap_layer = true;
		}
		if (selected == layer_output_enum.color) {
			prelayer.view_color_layer = true;
		}
		if (selected == layer_output_enum.splat) {
			prelayer.view_splat_layer = true;
		}
		if (selected == layer_output_enum.tree) {
			prelayer.view_tree_layer = true;
		}
		if (selected == layer_output_enum.grass) {
			prelayer.view_grass_layer = true;
		}
		if (selected == layer_output_enum.@object) {
			prelayer.view_object_layer = true;
		}
	}

	/// <summary>
	/// disable_outputs runs only inside a matching branch, so a value outside these six leaves the
	/// current output flags as they are.
	/// </summary>
	public virtual void set_output (layer_output_enum selected)
	{
		if (selected == layer_output_enum.heightmap) {
			disable_outputs ();
			heightmap_output = true;
		}
		if (selected == layer_output_enum.color) {
			disable_outputs ();
			color_output = true;
		}
		if (selected == layer_output_enum.splat) {
			disable_outputs ();
			splat_output = true;
		}
		if (selected == layer_output_enum.tree) {
			disable_outputs ();
			tree_output = true;
		}
		if (selected == layer_output_enum.grass) {
			disable_outputs ();
			grass_output = true;
		}
		if (selected == layer_output_enum.@object) {
			disable_outputs ();
			object_output = true;
		}
	}

	/// <summary>
	/// Searches down from prelayer1 through objects that created prelayers, looking for a child
	/// prelayer that contains layer. Nothing is searched unless prelayer2.index is above 0.
	/// </summary>
	public virtual bool swap_search_layer (prelayer_class prelayer1, prelayer_class prelayer2, layer_class layer, string text1, string text2)
	{
		if (prelayer2.index > 0) {
			for (int n = 0; n < prelayer1.layer.Count; n++) {
				for (int i = 0; i < prelayer1.layer [n].object_output.@object.Count; i++) {
					if (prelayer1.layer [n].object_output.@object [i].prelayer_created) {
						for (int j = 0; j < prelayers [prelayer1.layer [n].object_output.@object [i].prelayer_index].layer.Count; j++) {
							// A direct match rewrites text1 to text2 in the parent layer's
							// swap_text, and the loops keep going.
							if (prelayers [prelayer1.layer [n].object_output.@object [i].prelayer_index].layer [j] == layer) {
								prelayer1.layer [n].swap_text = prelayer1.layer [n].swap_text.Replace (text1, text2);
							}
							if (prelayers [prelayer1.layer [n].object_output.@object [i].prelayer_index].layer.Count > 0) {
								// The recursive call descends into the child prelayer with the
								// same arguments. When it returns true, the parent's swap_text is
								// also rewritten and the whole search stops with true.
								if (swap_search_layer (prelayers [prelayer1.layer [n].object_output.@object [i].prelayer_index], prelayer2, layer, text1, text2)) {
									prelayer1.layer [n].swap_text = prelayer1.layer [n].swap_text.Replace (text1, text2);
									return true;
								}
							}
						}
					}
				}
			}
		}	
		return false;
	}
	
	/// <summary>
	/// Fits this component's transform over the selected area of one terrain as a box 50 units
	/// tall. Example: terrain width 1000, resolution 100 gives step_x 10; area x from 20 to 60
	/// gives scale.x 400 and a centre at terrain x + 200 + 200.
	/// </summary>
	public virtual void set_area_cube (int terrain_number)
	{
		var select = terrains [terrain_number];
		var scale = select.terrain.terrainData.size;
		float step_x = scale.x / resolution;
		float step_z = select.terrain.terrainData.size.z / resolution;
		var area_pos = select.terrain.transform.position;
		scale.x = (select.prearea.area.xMax - select.prearea.area.x) * step_x;
		scale.z = (select.prearea.area.yMax - select.prearea.area.y) * step_z;
		scale.y = 50;
		area_pos.x += select.prearea.area.x * step_x + scale.x / 2;
		area_pos.z += select.prearea.area.y * step_z + scale.z / 2;
		// The box keeps its current height in the world; only x and z follow the terrain.
		area_pos.y = transform.position.y;
		transform.position = area_pos;
		transform.localScale = scale;
	}
	
	/// <summary>
	/// Builds the largest area from the tile grid: width is tiles.x times the terrain width, for
	/// example 2 tiles of 1000 give 2000. Its corner is the world position of the terrain at tile
	/// (0,0).
	/// </summary>
	public virtual void calc_area_max (area_class prearea)
	{
		var rect = new Rect();
		rect.width = (terrains [0].tiles.x * terrains [0].size.x);
		rect.height = (terrains [0].tiles.y * terrains [0].size.z);
		var index = 0;
		for (var i = 0; i < terrains.Count; i++) {
			// If no terrain is at tile (0,0), index stays 0 and terrains[0] gives the corner. If
			// the (0,0) entry has no Terrain, the method returns and area_max keeps its old value.
			if (terrains [i].tile_z == 0 && terrains [i].tile_x == 0) {
				index = i;
				if (!terrains [i].terrain) {
					return;
				}
				break;
			}				
		}
		rect.x = terrains [index].terrain.transform.position.x;
		rect.y = terrains [index].terrain.transform.position.z;
		prearea.area_max=rect;
		prearea.round_area_to_step(prearea.area_max);
		// The rounded area_max is then used to clamp the current area inside it.
		correct_area_max(prearea);
	}

	/// <summary>
	/// Clamps each edge of area into area_max. Setting Rect.xMin or yMin keeps the opposite edge
	/// fixed, so only the out-of-range edge moves.
	/// </summary>
	public virtual void correct_area_max (area_class prearea) 
	{
		if (prearea.area.xMin < prearea.area_max.xMin) {
			prearea.area.xMin = prearea.area_max.xMin;
		}
		if (prearea.area.xMax > prearea.area_max.xMax) {
			prearea.area.xMax = prearea.area_max.xMax;
		}
		if (prearea.area.yMin < prearea.area_max.yMin) {
			prearea.area.yMin = prearea.area_max.yMin;
		}
		if (prearea.area.yMax > prearea.area_max.yMax) {
			prearea.area.yMax = prearea.area_max.yMax;
		}
	}

	/// <summary>
	/// Changes the count by at most one per call, either adding one terrain or removing the last,
	/// no matter how far length_new is from the current count.
	/// </summary>
	public virtual void set_terrain_length(int length_new)
	{
		if (length_new != terrains.Count) { 
			if (length_new > terrains.Count) { //adding terrain
				terrains.Add(new terrain_class());
				// A new terrain takes its size and resolution lists from the previous terrain and
				// then applies those resolutions.
				if (terrains.Count > 1)	{ //copy size
					terrains[terrains.Count-1].size = terrains[terrains.Count-2].size;		
					terrains[terrains.Count-1].heightmap_resolution_list = terrains[terrains.Count-2].heightmap_resolution_list;		
					terrains[terrains.Count-1].splatmap_resolution_list = terrains[terrains.Count-2].splatmap_resolution_list;	
					terrains[terrains.Count-1].basemap_resolution_list = terrains[terrains.Count-2].basemap_resolution_list;	
					terrains[terrains.Count-1].detailmap_resolution_list = terrains[terrains.Count-2].detailmap_resolution_list;
					terrains[terrains.Count-1].detail_resolution_per_patch_list = terrains[terrains.Count-2].detail_resolution_per_patch_list;	
					set_terrain_resolution_from_list(terrains[terrains.Count-1]);	
				}
				terrains[terrains.Count-1].prearea.area.xMax = resolution;
				terrains[terrains.Count-1].prearea.area.yMax = resolution;
				terrains[terrains.Count-1].index = terrains.Count-1;
			} else {
				terrains.RemoveAt(terrains.Count -1); //removing terrain
            }
		}
		// A single terrain is always placed at tile (0,0) in a 1x1 grid before the tile layout is
		// recalculated.
		if (terrains.Count == 1) {
			terrains[0].tile_x = 0; 
			terrains[0].tile_z = 0;	
			terrains[0].tiles = new Vector2(1, 1);
		}
		calc_terrain_one_more_tile();	
		set_smooth_tool_terrain_popup();
		set_terrain_text();
	}

	/// <summary>
	/// Only the inserted terrain's index field is set; the entries after it keep their stored index
	/// values.
	/// </summary>
	public virtual void add_terrain(int terrain_number)
	{
		terrains.Insert (terrain_number, new terrain_class ()); //auto add terrain
		// The area is set on the new terrain.
		terrains[terrain_number].prearea.area.xMax = resolution;
		terrains[terrain_number].prearea.area.yMax = resolution;
		terrains[terrain_number].index = terrain_number;
		set_smooth_tool_terrain_popup ();
		set_terrain_text();
	}

	public virtual void SetTerrainDefault(terrain_class preterrain)
	{
		preterrain.size = new Vector3(1000f, 500f, 1000f);
	}

	/// <summary>
	/// Always leaves exactly one terrain, sized 1000 by 500 by 1000.
	/// </summary>
	public virtual void clear_terrains ()
	{
		terrains.Clear ();
		add_terrain (0);
		SetTerrainDefault(terrains [0]);
	}
	
	public virtual void clear_meshes ()
	{
		meshes.Clear ();
		meshes.Add (new mesh_class ());
	}
	
	/// <summary>
	/// Keeps only the first list entry. When deleteTerrainHierarchy is true, the GameObjects of all
	/// terrains are destroyed, the first one included. Stepping i back after RemoveAt(i) keeps i at
	/// 1, so with 3 entries, slot 1 is removed twice and one entry remains.
	/// </summary>
	public virtual void clear_terrain_list (bool deleteTerrainHierarchy)
	{
		for (int i = 0; i < terrains.Count; i++) {
			if (deleteTerrainHierarchy) {
				DeleteTerrain(terrains [i]);
			}
			if (i >0) {
				terrains.RemoveAt(i);
				i--;
			} 
		}
	}
	
	public virtual void DeleteTerrain(terrain_class preterrain)
	{
		if (preterrain.terrain != null) {
			// GameObject.Destroy takes effect at the end of the current frame, not immediately.
			GameObject.Destroy(preterrain.terrain.gameObject);
		}
	}

	/// <summary>
	/// For example, 3 terrains give "Terrains(3)" and 1 gives "Terrain(1)".
	/// </summary>
	public virtual void set_terrain_text ()
	{
		if (terrains.Count > 1) {
			terrain_text = "Terrains(" + terrains.Count + ")";
		} else {
			terrain_text = "Terrain(" + terrains.Count + ")";
		}	
	}
	
	/// <summary>
	/// Returns false when the index is not below Count. Otherwise the last raw file is moved into
	/// the freed slot, the tail is removed, and loop_raw_file updates the layers for
	/// raw_file_index.
	/// </summary>
	public virtual bool erase_raw_file(int raw_file_index)
	{
		var result = false;
		if (raw_file_index < raw_files.Count) {
			//erase raw class
			raw_files[raw_file_index] = raw_files[raw_files.Count-1];
			raw_files.RemoveAt(raw_files.Count-1);
			
			//update layer variables
			loop_raw_file(raw_file_index, false, true, false);
			result = true;
		} else {
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Compares names after ToLower, so the match ignores case. Returns the first match, or -1 when
	/// no name matches.
	/// </summary>
	public virtual int check_raw_file_in_list (string file)
	{
		for (var i=0; i<raw_files.Count;i++){
			if (file.ToLower() == raw_files[i].file.ToLower()) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Strips the numbered tile part from path_full to get the base name and the extension. The
	/// digits count gives the zero padding. Example: digits 3, format "_x%x_y%y", start_x 1,
	/// start_y 2 give "_x001_y002", so "height_x001_y002.raw" yields filename "height" and
	/// extension ".raw".
	/// </summary>
	public virtual void strip_auto_search_file (auto_search_class auto_search)
	{
		var phrase = new string('0', auto_search.digits);
		var filename_calc =  auto_search.format.Replace("%x",auto_search.start_x.ToString(phrase));
		filename_calc = filename_calc.Replace("%y",auto_search.start_y.ToString(phrase));
		filename_calc = filename_calc.Replace("%n",auto_search.start_n.ToString(phrase));
		auto_search.filename = (System.IO.Path.GetFileNameWithoutExtension(auto_search.path_full)).Replace(filename_calc, string.Empty);
		auto_search.extension = System.IO.Path.GetExtension(auto_search.path_full);
		
		//remove the extension if the filename include extension
		if (auto_search.extension.Length > 0) {
			// GetFileNameWithoutExtension removes only the last extension, so this also removes
			// any further occurrence of the extension text, such as in a double extension.
			auto_search.filename = auto_search.filename.Replace(auto_search.extension, string.Empty);
		}
	}
	
	public virtual void clean_raw_file_list()
	{
		// This must run before the loop below, which reads the linked flags.
		loop_raw_file(0, false, false, true); //set linked false in raw_files
		
		for (var i = 0; i < raw_files.Count; i++) {
			// erase_raw_file moves the last entry into slot i, and i is stepped back, so that
			// moved entry is checked in this pass.
			if (!raw_files[i].linked) {
				erase_raw_file(i);
				i--;
			}
		}
	}
}

// terraincomposer_save's layer stack: prelayers, layer groups, layers, filters and subfilters,
// curves, colour ranges, trees and objects, driven as the generator's window would.
using System.Linq;
using UnityEngine;
using Xunit;

public class LayerStackTests
{
    // A composer on an object, with its layers cleared (new_layers) for one terrain.
    static terraincomposer_save Composer()
    {
        Fresh.Process();
        terraincomposer_save tc = new GameObject("TerrainComposer").AddComponent<terraincomposer_save>();
        tc.terrains.Add(new terrain_class());
        // new_layers runs only after the terrain is in the list, so the cleared stack is built
        // with one terrain present.
        tc.new_layers();
        return tc;
    }

    /// <summary>
    /// Appends a layer to the end of the given group. get_layer_position turns the group's layer
    /// count into an index in the prelayer's flat layer list, add_layer inserts the layer there,
    /// and the layer now at that index is returned. With two layers in group 0, a layer added to
    /// group 1 lands at index 2.
    /// </summary>
    static layer_class Add(terraincomposer_save tc, layer_output_enum output, int group = 0)
    {
        prelayer_class p = tc.prelayers[0];
        int at = tc.get_layer_position(p.predescription.description[group].layer_index.Count, group, p);
        tc.add_layer(p, at, output, group, p.predescription.description[group].layer_index.Count, true, true, false);
        return p.layer[at];
    }

    // An object of the layer that owns a new layer stack, its level found by the search.
    static object_class Owner(terraincomposer_save tc, layer_class layer)
    {
        // prelayer_index is taken from prelayers.Count before add_prelayer runs, so it names the
        // slot the new prelayer will fill; read afterwards, it would point one past that slot.
        tc.add_object(layer.object_output, layer.object_output.@object.Count);
        object_class o = layer.object_output.@object.Last();
        o.prelayer_created = true;
        o.prelayer_index = tc.prelayers.Count;
        tc.add_prelayer(true);
        return o;
    }

    [Fact]
    public void PrelayersAreAddedAtTheirLevelErasedWithTheLastMovedInAndSwapped()
    {
        terraincomposer_save tc = Composer();
        object_class top = Owner(tc, Add(tc, layer_output_enum.@object));
        tc.add_prelayer(false);
        tc.prelayers[1].layer.Add(new layer_class());
        object_class nested = Owner(tc, tc.prelayers[1].layer[0]);
        // Prelayer 0 is the root and the object layer's prelayer sits at level 1. The prelayer
        // from add_prelayer(false) is at level 0, and the one owned by a layer inside prelayer 1
        // is at level 2.
        Assert.Equal(new[] { 0, 1, 0, 2 }, tc.prelayers.Select(p => p.level));

        // Erasing prelayer 2 moves the last prelayer into its slot, so the nested object's
        // prelayer_index, that prelayer's own index and its text all change from 3 to 2.
        tc.erase_prelayer(2);
        Assert.Equal(3, tc.prelayers.Count);
        Assert.Equal(2, nested.prelayer_index);
        Assert.Equal(2, tc.prelayers[2].index);
        Assert.Equal("Level2 Layers(0)", tc.prelayers[2].text);
        prelayer_class second = tc.prelayers[2];
        // After the swap, erasing index 2 removes the prelayer the top object created, leaving the
        // root and the moved prelayer.
        tc.swap_prelayer1(1, 2);
        Assert.Same(second, tc.prelayers[1]);
        tc.erase_prelayer(2);
        Assert.Equal(new[] { tc.prelayers[0], second }, tc.prelayers);
    }

    [Fact]
    public void LayerGroupsSwapTheirLayersAndTextsAndTheLastGroupIsKept()
    {
        terraincomposer_save tc = Composer();
        prelayer_class p = tc.prelayers[0];
        p.predescription.description[0].text = "Ground";
        p.predescription.description.Add(new description_class { text = "Cover", edit = true });
        // Height and colour go to group 0 and splat to group 1, so the flat list is height,
        // colour, splat.
        layer_class height = Add(tc, layer_output_enum.heightmap), color = Add(tc, layer_output_enum.color), splat = Add(tc, layer_output_enum.splat, 1);
        // Position 0 of group 1 is the index just after every layer of group 0, and layer 2 is
        // reported as belonging to group 1.
        Assert.Equal(2, tc.get_layer_position(0, 1, p));
        Assert.Equal(1, tc.get_layer_description(p, 2));

        // Swapping two groups carries their texts, edit flags and layers: the splat layer moves to
        // the front and both layer_index lists are renumbered. The shared filter list still holds
        // one filter per layer.
        tc.swap_description(0, 1, p);
        Assert.Equal(new[] { "Cover", "Ground" }, p.predescription.description_enum);
        Assert.True(p.predescription.description[0].edit);
        Assert.Equal(new[] { layer_output_enum.splat, layer_output_enum.heightmap, layer_output_enum.color }, p.layer.Select(l => l.output));
        Assert.Equal(new[] { 0 }, p.predescription.description[0].layer_index);
        Assert.Equal(new[] { 1, 2 }, p.predescription.description[1].layer_index);
        Assert.Equal(3, tc.filter.Count);

        // replace_layer moves layer 0 out of group 0 into group 1, which leaves group 0 empty and
        // the splat layer at the end of group 1.
        tc.replace_layer(0, 0, 1, p);
        Assert.Equal(new[] { 0, 1, 2 }, p.predescription.description[1].layer_index);
        Assert.Equal(layer_output_enum.splat, p.layer[2].output);
        // Erasing group 1 drops its three layers together with their filters and the splat count.
        // Erasing the only remaining group is expected to leave one group in place.
        tc.erase_description(p, 1);
        tc.erase_description(p, 0);
        Assert.Single(p.predescription.description);
        Assert.Empty(p.layer);
        Assert.Empty(tc.filter);
        Assert.Equal(0, tc.layer_splat);
    }

    [Fact]
    public void LayersAreAddedErasedStrippedSwappedAndCounted()
    {
        terraincomposer_save tc = Composer();
        prelayer_class p = tc.prelayers[0];
        // Unlike Add, this call passes true as its last argument, and the new layer's first filter
        // is expected to be an Always condition.
        tc.add_layer(p, 0, layer_output_enum.heightmap, 0, 0, true, true, true);
        Assert.Equal(condition_type_enum.Always, tc.filter[0].type);
        layer_class trees = Add(tc, layer_output_enum.tree);
        // A tree_class created with true is expected to add a filter of its own, which is why four
        // filters stand for three layers and one tree.
        trees.tree_output.tree.Add(new tree_class(tc, true));
        Owner(tc, Add(tc, layer_output_enum.@object));
        Assert.Equal((1, 1, 1, 4), (tc.layer_heightmap, tc.layer_tree, tc.layer_object, tc.filter.Count));

        // Erasing the tree layer takes its filter and its tree's filter out of the shared list,
        // renumbers the group's layer_index and lowers layer_tree.
        tc.erase_layer(p, 1, 0, 1, true, true, true);
        Assert.Equal(2, tc.filter.Count);
        Assert.Equal(new[] { 0, 1 }, p.predescription.description[0].layer_index);
        Assert.Equal((1, 0, 1), (tc.layer_heightmap, tc.layer_tree, tc.layer_object));
        // strip_layer empties the object layer without removing it: the prelayer its object
        // created and its filter go, but the layer count stays at two.
        tc.strip_layer(p, 1);
        Assert.Single(tc.prelayers);
        Assert.Single(tc.filter);
        Assert.Equal(2, p.layer.Count);

        // Two swaps restore the order. Each flagged swap is expected to set color_layer to (2, 2,
        // 2, 2), while a swap that does nothing leaves it white, as the next test shows.
        tc.swap_layer(p, 0, p, 1, true);
        tc.swap_layer(p, 0, p, 1, true);
        Assert.Equal(layer_output_enum.heightmap, p.layer[0].output);
        Assert.Equal(new Color(2, 2, 2, 2), p.layer[0].color_layer);
    }

    [Theory]
    [InlineData(-1)]
    [InlineData(2)]
    public void ASwapPastEitherEndOfTheLayersDoesNothing(int target)
    {
        terraincomposer_save tc = Composer();
        layer_class first = Add(tc, layer_output_enum.color);
        Add(tc, layer_output_enum.splat);
        // With two layers, targets -1 and 2 both lie outside the list, so the layer stays put and
        // color_layer keeps its white.
        tc.swap_layer(tc.prelayers[0], 0, tc.prelayers[0], target, true);
        Assert.Same(first, tc.prelayers[0].layer[0]);
        Assert.Equal(Color.white, first.color_layer);
    }

    [Fact]
    public void LayersSortByOutputKeepingTheOrderOfEqualOnesAndViewsAndOutputsNarrowToOne()
    {
        terraincomposer_save tc = Composer();
        prelayer_class p = tc.prelayers[0];
        layer_class[] added = new[] { layer_output_enum.@object, layer_output_enum.heightmap, layer_output_enum.splat, layer_output_enum.heightmap, layer_output_enum.color }
            .Select(o => Add(tc, o)).ToArray();
        // layers_sort orders by output (heightmap, colour, splat, then object) and keeps the two
        // heightmap layers in the order they were added.
        tc.layers_sort(p);
        Assert.Equal(new[] { added[1], added[3], added[4], added[2], added[0] }, p.layer);
        // The unflagged swap moves the object layer to the front, and layer_sort on index 0 is
        // then expected to give back the sorted outputs.
        tc.swap_layer(p, 0, p, 4, false);
        tc.layer_sort(p, 0);
        Assert.Equal(new[] { layer_output_enum.heightmap, layer_output_enum.heightmap, layer_output_enum.color, layer_output_enum.splat, layer_output_enum.@object }, p.layer.Select(l => l.output));

        // Each of these calls turns on one view or output and turns off the other five.
        tc.set_view_only_selected(p, layer_output_enum.splat, true);
        Assert.Equal(new[] { false, false, true, false, false, false }, new[] { p.view_heightmap_layer, p.view_color_layer, p.view_splat_layer, p.view_tree_layer, p.view_grass_layer, p.view_object_layer });
        tc.set_output(layer_output_enum.tree);
        Assert.Equal(new[] { false, false, false, true, false, false }, new[] { tc.heightmap_output, tc.color_output, tc.splat_output, tc.tree_output, tc.grass_output, tc.object_output });
    }

    [Fact]
    public void AnErasedFilterLeavesTheSharedListAndTheLastFilterMovesIntoItsSlot()
    {
        terraincomposer_save tc = Composer();
        layer_class a = Add(tc, layer_output_enum.splat);
        // Layer a holds filters 0 and 1, b's layer filter is 2, and both subfilters hang on filter
        // 0.
        tc.add_filter(1, a.prefilter);
        layer_class b = Add(tc, layer_output_enum.grass);
        tc.add_subfilter(0, tc.filter[0].presubfilter);
        tc.add_subfilter(1, tc.filter[0].presubfilter);
        filter_class moved = tc.filter[2];
        Assert.Equal("Filters(2)", a.prefilter.filter_text);

        // Erasing filter 0 also erases its subfilters. The last filter, b's, moves into slot 0 and
        // b's filter_index follows it, while a's list keeps only 1.
        tc.erase_filter(0, a.prefilter);
        Assert.Empty(tc.subfilter);
        Assert.Same(moved, tc.filter[0]);
        Assert.Equal(new[] { 0 }, b.prefilter.filter_index);
        Assert.Equal(new[] { 1 }, a.prefilter.filter_index);
        // Filter 1 is now the last one, so erasing it moves nothing and b keeps index 0.
        tc.erase_filter(0, a.prefilter);
        Assert.Equal(new[] { 0 }, b.prefilter.filter_index);
        Assert.Single(tc.filter);
    }

    [Fact]
    public void FiltersSwapAndToggleAndTheUnlinkedOnesAreFoundAndErased()
    {
        terraincomposer_save tc = Composer();
        layer_class a = Add(tc, layer_output_enum.splat);
        // Filter 2 and subfilter 0 go straight into the shared lists with no owner, so the later
        // search leaves them unlinked. The subfilter added through filter 1 becomes subfilter 1.
        tc.add_filter(1, a.prefilter);
        tc.filter.Add(new filter_class());
        tc.subfilter.Add(new subfilter_class());
        tc.add_subfilter(0, tc.filter[1].presubfilter);
        filter_class first = tc.filter[0];
        // The swap moves a's first filter to index 1 and marks it with a red value of 2.
        tc.swap_filter(a.prefilter, 0, a.prefilter, 1);
        Assert.Same(first, tc.filter[1]);
        Assert.Equal(2, first.color_filter.r);

        // filters_active is cleared before the two toggles, and both filters still end up active
        // after the second call.
        a.prefilter.filters_active = false;
        tc.change_filters_active(a.prefilter, false);
        tc.change_filters_active(a.prefilter, true);
        tc.change_subfilters_foldout(tc.filter[0].presubfilter, true);
        Assert.True(tc.filter[0].active && tc.filter[1].active && tc.subfilter[1].foldout);

        // Links are reset and each filter and subfilter is searched from its owners. Only the two
        // entries added without an owner stay unlinked, and each is erased with a log line.
        tc.reset_link_filter();
        tc.reset_link_subfilter();
        for (int i = 0; i < tc.filter.Count; i++) tc.search_filter_index(i);
        for (int i = 0; i < tc.subfilter.Count; i++) tc.search_subfilter_index(i);
        tc.erase_unlinked_filter(true);
        tc.erase_unlinked_subfilter(true);
        Assert.Equal(new[] { "Erasing unlinked Filter -> 2", "Erasing unlinked Subfilter -> 0" }, Host.Logs);
        // The last subfilter moves into the erased slot 0, so filter 0's subfilter_index becomes
        // 0. Filter 2 was last, so a's indices stay 0 and 1.
        Assert.Equal(new[] { 0 }, tc.filter[0].presubfilter.subfilter_index);
        Assert.Equal(new[] { 0, 1 }, a.prefilter.filter_index);
    }

    [Fact]
    public void ACopiedLayerIsIndependentOfItsSource()
    {
        terraincomposer_save tc = Composer();
        layer_class source = Add(tc, layer_output_enum.color);
        tc.add_subfilter(0, tc.filter[0].presubfilter);
        tc.add_animation_curve(tc.filter[0].precurve_list, 0, false);
        // The copy gets new entries in the shared lists (filter 1 and subfilter 1), plus its own
        // curve and colour ranges.
        layer_class copy = tc.copy_layer(source, true, true);
        Assert.Equal(new[] { 1 }, copy.prefilter.filter_index);
        Assert.Equal(new[] { 1 }, tc.filter[1].presubfilter.subfilter_index);
        // A key added to the copy's curve and a range added to the copy leave the source's curve
        // flat at 0 and its range list empty.
        tc.filter[1].precurve_list[0].curve.AddKey(0.5f, 1);
        copy.color_output.precolor_range[0].color_range.Add(new color_range_class());
        Assert.Equal(0, tc.filter[0].precurve_list[0].curve.Evaluate(0.5f));
        Assert.Empty(source.color_output.precolor_range[0].color_range);
    }

    [Fact]
    public void CurvesTreesObjectsAndColourRangesAreAddedSwappedCopiedAndErased()
    {
        terraincomposer_save tc = Composer();
        var curves = new System.Collections.Generic.List<animation_curve_class>();
        tc.add_animation_curve(curves, 0, false);
        tc.add_animation_curve(curves, 1, true);
        curves[1].curve.AddKey(0.5f, 1);
        // After the swap the keyed curve is at index 0, so erasing it leaves the curve that still
        // evaluates to 0.
        tc.swap_animation_curve(curves, 0, 1);
        tc.erase_animation_curve(curves, 0);
        Assert.Equal(0, curves.Single().curve.Evaluate(0.5f));

        tree_output_class trees = Add(tc, layer_output_enum.tree).tree_output;
        // Each tree brings a filter, so with the layer's own filter there are three. The values 10
        // and 11 travel with their trees when the trees are swapped.
        for (int i = 0; i < 2; i++) { trees.tree.Add(new tree_class(tc, true)); trees.tree_value.add_value(i, 10 + i); }
        tc.swap_tree(trees, 0, trees, 1);
        Assert.Equal(new[] { 11f, 10f }, trees.tree_value.value);
        tc.filter[trees.tree[0].prefilter.filter_index[0]].type = condition_type_enum.Steepness;
        trees.tree[0].precolor_range.color_range.Add(new color_range_class());
        // Tree 0's filter settings and colour ranges are copied onto tree 1. The filter type
        // matches without adding filters to the list, and the ranges are separate objects.
        tc.set_all_tree_filters(trees, 0, true);
        tc.set_all_tree_precolor_range(trees, 0, true);
        Assert.Equal(condition_type_enum.Steepness, tc.filter[trees.tree[1].prefilter.filter_index[0]].type);
        Assert.NotSame(trees.tree[0].precolor_range.color_range[0], trees.tree[1].precolor_range.color_range[0]);
        Assert.Equal(3, tc.filter.Count);
        Assert.NotNull(tc.search_tree_copy());

        object_output_class objects = Add(tc, layer_output_enum.@object).object_output;
        // Owner appends an object with its own prelayer to layer 1, the object layer. add_object
        // at 0 then puts a plain object in front of it.
        Owner(tc, tc.prelayers[0].layer[1]);
        tc.add_object(objects, 0);
        objects.object_value.value[0] = 150;
        // With the first value raised to 150, the curve's output times the object count maps
        // inputs 0.1 and 0.7 to the first of two objects and 0.8 to the second.
        objects.object_value.calc_value();
        Assert.Equal(new[] { 0, 0, 1 }, new[] { 0.1f, 0.7f, 0.8f }.Select(v => (int)(objects.object_value.curve.Evaluate(v) * 2)));
        objects.@object[1].copy_select = true;
        Assert.Same(objects.@object[1], tc.search_object_copy());
        // Clearing the objects also erases the prelayer that the second object created.
        tc.clear_object(objects);
        Assert.Equal("Objects(0)", objects.object_text);
        Assert.Single(tc.prelayers);

        precolor_range_class ranges = new precolor_range_class { one_color = true };
        for (int i = 0; i < 2; i++) { ranges.color_range.Add(new color_range_class { color_start = new Color(i, 0, 0), color_end = new Color(i, 0, 0) }); ranges.color_range_value.add_value(i, 1); }
        // After the swap every range is expected to have one_color set, and the red curve reads
        // the ranges in swapped order: 0.25 now reaches the range whose red is 1.
        tc.swap_color_range(ranges, 0, ranges, 1);
        Assert.True(ranges.color_range.All(r => r.one_color));
        Assert.Equal(new[] { 1f, 0f }, new[] { 0.25f, 0.75f }.Select(v => ranges.curve_red.Evaluate(ranges.color_range_value.curve.Evaluate(v))));

        var line = new System.Collections.Generic.List<line_list_class>();
        // Both points go in at index 0, and erasing index 1 leaves one point.
        tc.add_line_point(line, 0);
        tc.add_line_point(line, 0);
        tc.erase_line_point(line, 1);
        Assert.Single(line);
    }
}

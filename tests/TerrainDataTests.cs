// The terrain generator's saved-data classes: a map region's name and area popup, the resets.
using System;
using Xunit;

public class TerrainDataTests
{
    [Fact]
    public void RegionIsNamedByItsIndexAndRebuildsItsPopupFromItsAreas()
    {
        Fresh.Process();
        map_region_class region = new map_region_class(3);
        region.area.Add(new map_area_class { name = "North" });
        region.area.Add(new map_area_class { name = "Lake" });
        region.make_area_popup();
        // make_area_popup takes a snapshot of the area names. Removing an area afterwards leaves
        // the popup unchanged until make_area_popup is called again.
        region.area.RemoveAt(0);
        Assert.Equal("Untitled3", region.name);
        Assert.Equal(new[] { "North", "Lake" }, region.area_popup);
        region.make_area_popup();
        Assert.Equal(new[] { "Lake" }, region.area_popup);
    }

    [Fact]
    public void KeyResetClearsThePullsAndStartsTheCountNow()
    {
        Fresh.Process();
        // The start fields begin at values no real clock can show: day 40, hour 30, minute 99. A
        // reset that left them alone would fail the check below.
        map_key_class key = new map_key_class { pulls = 7, pulls_startDay = 40, pulls_startHour = 30, pulls_startMinute = 99 };
        DateTime before = DateTime.Now;
        key.reset();
        DateTime after = DateTime.Now;
        Assert.Equal(0, key.pulls);
        // The clock may pass a minute boundary while reset runs. So the start fields may match the
        // time read either before or after the call.
        Assert.Contains((key.pulls_startDay, key.pulls_startHour, key.pulls_startMinute), new[] { (before.Day, before.Hour, before.Minute), (after.Day, after.Hour, after.Minute) });
    }

    [Fact]
    public void PixelResetPutsBothCoordinatesBackToZero()
    {
        Fresh.Process();
        map_pixel_class pixel = new map_pixel_class { x = 12.5, y = -3 };
        pixel.reset();
        Assert.Equal((0.0, 0.0), (pixel.x, pixel.y));
    }
}

// What sets the sample step of a generate area (set_area_resolution); automatic_step picks the
// finest enabled output (select_automatic_step_resolution).
public enum resolution_mode_enum
{
	Heightmap,
	Colormap,
	Splatmap,
	Detailmap,
	Tree,
	Object,
	Units,
	Custom,
	automatic_step
}

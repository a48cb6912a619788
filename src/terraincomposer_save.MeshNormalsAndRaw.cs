/*
 * Computes smoothed normals and tangents for vertices on a terrain tile's right, top and bottom
 * edges, and loads the raw heightmap files that filters and subfilters point to. The three border
 * methods read the tile's own vertices and those of adjacent tiles from one vertex list, indexed
 * by the same positions as terrains. set_terrains_neighbor has to run before them, since it fills
 * the neighbor indices and the index field they look up. Each border normal sums the face normals
 * of up to eight triangles around the vertex, borrowing points from a neighbor tile shifted by the
 * tile size into this tile's space. The raw loaders read each file once, mark it loaded, and drop
 * any file index, filter or subfilter whose file is missing or has the wrong size.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class terraincomposer_save:MonoBehaviour
{
		/// <summary>
		/// Works on the vertex in the tile's last column (x = resolution-1) at row y, with vertices
		/// stored row by row at x + y*resolution. The right tile's column 0 lies on this column, so
		/// its column 1 (index 1 + row*resolution), moved by size.x, gives the points one step to
		/// the right. Rows y-1 and y+1 are read without a bounds check, so y must lie in
		/// 1..resolution-2; the top and bottom methods handle the corner vertices themselves.
		/// </summary>
		public virtual normal_class calc_normal_border_right(terrain_class preterrain1,float space,List<vertex_class> vertex,int y,int resolution,Vector3 size)
		{			
			normal_class normal = new normal_class();				
			
			
			Vector3 vert5 = new Vector3();
			Vector3 vert1 = new Vector3();
			
			Vector3 vert2 = new Vector3();
			Vector3 vert8 = new Vector3();
			Vector3 vert6 = new Vector3();
			Vector3 vert7 = new Vector3();
			Vector3 vert9 = new Vector3();
			Vector3 vert3 = new Vector3();
			Vector3 vert4 = new Vector3();	
			
			
			bool has_vert2=true;
			bool has_vert5=true;
			bool has_vert3=true;

			bool has_vert8=true;
			bool has_vert7=true;
			bool has_vert6=true;
			bool has_vert9=true;

			
			Vector3 normal_sum = Vector3.zero;
		
			float left_height = 0;
			float right_height = 0;
			float d=0;
			
			
			// With the right tile missing or inactive, the three points beyond the edge drop out
			// and only faces inside this tile are summed.
			if (preterrain1.neighbor.right>-1)
			{
				vert5 = vertex[preterrain1.neighbor.right].vertices[1+(y-1)*resolution]+
				new Vector3(size.x,0,0);	

				vert8 = vertex[preterrain1.neighbor.right].vertices[1+(y-0)*resolution]+
				new Vector3(size.x,0,0);	
					
					
				vert9 = vertex[preterrain1.neighbor.right].vertices[1+(y+1)*resolution]+
				new Vector3(size.x,0,0);	
			}
			else
			{
				has_vert5=false;
				has_vert8=false;
				has_vert9=false;
			}
			
			// Around the centre vert1 the points form a 3x3 grid: row y-1 holds vert3, vert2,
			// vert5 from left to right, row y holds vert4, vert1, vert8, and row y+1 holds vert7,
			// vert6, vert9.
			vert3 = vertex[preterrain1.index].vertices[resolution-2+(y-1)*resolution];

			vert2 = vertex[preterrain1.index].vertices[resolution-1+(y-1)*resolution];
			

			
			vert7 = vertex[preterrain1.index].vertices[resolution-2+(y+1)*resolution];
		
			vert6 = vertex[preterrain1.index].vertices[resolution-1+(y+1)*resolution];					
	
			vert1 = vertex[preterrain1.index].vertices[resolution-1+(y-0)*resolution];				
			vert4 = vertex[preterrain1.index].vertices[resolution-2+(y-0)*resolution];
			
			
			// Each cross product is a triangle fanned from vert1 to two ring points next to each
			// other; its length is twice the triangle's area, so larger faces weigh more in the
			// sum.
			if (has_vert3&&has_vert2)
			{
				normal_sum += (Vector3.Cross(vert3-vert1, vert2-vert1));
				d++;
			}
			if (has_vert2&&has_vert5)
			{
				normal_sum += (Vector3.Cross(vert2-vert1, vert5-vert1));
				d++;
			}

			if (has_vert3)
			{
				normal_sum += (Vector3.Cross(vert4-vert1, vert3-vert1));
				d++;
			}
			if (has_vert5&&has_vert8)
			{
				normal_sum += (Vector3.Cross(vert5-vert1, vert8-vert1));
				d++;
			}
			if (has_vert7)
			{
				normal_sum += (Vector3.Cross(vert7-vert1, vert4-vert1));
				d++;
			}
			if (has_vert8&&has_vert9)
			{
				normal_sum += (Vector3.Cross(vert8-vert1, vert9-vert1));
				d++;
			}
			if (has_vert7&&has_vert6)
			{
				normal_sum += (Vector3.Cross(vert6-vert1, vert7-vert1));
				d++;
			}
			if (has_vert9&&has_vert6)
			{
				normal_sum += (Vector3.Cross(vert9-vert1, vert6-vert1));
				d++;
			}

		
			// d is never zero here: has_vert2, has_vert3, has_vert7 and has_vert6 are never
			// cleared, so at least four faces always count. Dividing by d does not change the
			// direction; only the normalizing does.
			Vector3 normal1 = normal_sum/d;			
			normal1=(normal1.normalized);
			
			// The faces' winding makes the sum point down, so the whole vector is turned.
			normal1 = -normal1;
			normal.normal=(normal1);

			// The left height is vert4, one step left; the right height is vert8, one step right,
			// or the centre vert1 when the right tile is missing, so the run below spans 2 or 1
			// steps of space. Example: space 2, vert4.y 10, vert8.y 14 gives (4, 4, 0, 0),
			// normalized to about (0.71, 0.71, 0, 0), then w becomes -1.
			left_height = vert4.y;
			if (has_vert8)
			{
				right_height = vert8.y;
			}
			else
			{
				right_height = vert1.y;
			}
			// Along the surface in +x over the steps the heights span; w = -1 makes the bitangent
			// run along +z.
			normal.tangent = new Vector4((has_vert8 ? 2 : 1)*space,right_height-left_height,0,0).normalized-new Vector4(0,0,0,1);
			
			return normal;
		}
		
		
		
		/// <summary>
		/// Works on the vertex in the tile's top row (z = resolution-1) at column x. The tile above
		/// supplies its row 1 (index x + resolution), moved up by size.z, since its row 0 lies on
		/// this row. At x = resolution-1 the right-hand points come from the right tile's column 1
		/// and the top-right tile's point (1, 1); at x = 0 the left-hand points come from the left
		/// tile's column resolution-2 and the top-left tile.
		/// </summary>
		public virtual normal_class calc_normal_border_top(terrain_class preterrain1,float space,List<vertex_class> vertex,int x,int resolution,Vector3 size)
		{	

			normal_class normal = new normal_class();	
			

			// Centre is vert4; the row below holds vert3, vert5, vert9 from left to right, its own
			// row vert1, vert4, vert2, and the row above, from the top tile, vert7, vert8, vert6.
			Vector3 vert5 = new Vector3();
			Vector3 vert1 = new Vector3();
			Vector3 vert2 = new Vector3();
			Vector3 vert8 = new Vector3();
			Vector3 vert6 = new Vector3();
			Vector3 vert7 = new Vector3();
			Vector3 vert9 = new Vector3();
			Vector3 vert3 = new Vector3();
			Vector3 vert4 = new Vector3();	
			
	
			bool has_vert9=true;
			bool has_vert3=true;
			bool has_vert1=true;
			bool has_vert2=true;
			
			bool has_vert6=true;
			bool has_vert7=true;
			bool has_vert8=true;
			
			Vector3 normal_sum = Vector3.zero;
			
			float c=0;

			float left_height = 0;
			float right_height = 0;
			
			// True only for the last column, where x+1 would run past the row, so the right-hand
			// points come from neighbor tiles.
			if (x+1>resolution-1)
			{// if at the right
				if (preterrain1.neighbor.right>-1)
				{
					vert2 = vertex[preterrain1.neighbor.right].vertices[1+resolution*(resolution-1)]+
					new Vector3(size.x,0,0);

					vert9 = vertex[preterrain1.neighbor.right].vertices[1+resolution*(resolution-2)]+
					new Vector3(size.x,0,0);

					if (preterrain1.neighbor.top_right>-1)
					{//diagonal neighbor				
						// Index resolution+1 is column 1 of row 1 in the top-right tile, the
						// nearest point up and right that this tile does not share.
						vert6 = vertex[preterrain1.neighbor.top_right].vertices[resolution+1]+
						new Vector3(size.x,0,size.z);	
					}
					else
					{
						has_vert6=false;
					}
					
				}
				else
				{
					
					has_vert9=false;
					has_vert2=false;
					has_vert6=false;
				}

				// Only x-1 and x are read from the top tile here, because x+1 lies past the edge
				// and comes from the top-right tile instead.
				if (preterrain1.neighbor.top>-1)
				{
					vert7 = vertex[preterrain1.neighbor.top].vertices[x-1+resolution]+
					new Vector3(0,0,size.z);
				
					vert8 = vertex[preterrain1.neighbor.top].vertices[x+resolution]+
					new Vector3(0,0,size.z);
				
				}
				else
				{
					has_vert7=false;
					has_vert8=false;
				}				
			
				vert3 = vertex[preterrain1.index].vertices[x-1+resolution*(resolution-2)];
				
				
				vert1 = vertex[preterrain1.index].vertices[x-1+resolution*(resolution-1)];

				
			}
			else
			if (x-1<0)
			{//if at the left
				// x is 0 here; the left tile's column resolution-2 is the first one left of its
				// last column, which lies on this column, and size.x moves it back.
				if (preterrain1.neighbor.left>-1)
				{
					vert3 = vertex[preterrain1.neighbor.left].vertices[resolution-2+resolution*(resolution-2)]-
					new Vector3(size.x,0,0);
					
					vert1 = vertex[preterrain1.neighbor.left].vertices[resolution-2+resolution*(resolution-1)]-
					new Vector3(size.x,0,0);

					if (preterrain1.neighbor.top_left>-1)
					{
						// Subtracting (size.x, 0, -size.z) moves the top-left point one tile width
						// left and one tile depth up.
						vert7 = vertex[preterrain1.neighbor.top_left].vertices[resolution-2+resolution]-
						new Vector3(size.x,0,-size.z);	
					}
					else
					{
						has_vert7=false;
					}

									
				}
				else
				{
					has_vert3=false;
					has_vert1=false;
					has_vert7=false;
				}
				  if (preterrain1.neighbor.top>-1)
				{
					vert8 = vertex[preterrain1.neighbor.top].vertices[x+resolution]+
					new Vector3(0,0,size.z);
				
					vert6 = vertex[preterrain1.neighbor.top].vertices[x+1+resolution]+
					new Vector3(0,0,size.z);
				}
				else
				{
					has_vert8=false;
					has_vert6=false;
				}
				
				vert9 = vertex[preterrain1.index].vertices[x+1+resolution*(resolution-2)];
						
				
				vert2 = vertex[preterrain1.index].vertices[x+1+resolution*(resolution-1)];
			}
			else
			{//if not at the left
				// Away from both corners only the top tile is needed; the six points in rows
				// resolution-2 and resolution-1 all come from this tile.
				if (preterrain1.neighbor.top>-1)
				{
					vert7 = vertex[preterrain1.neighbor.top].vertices[x-1+resolution]+
					new Vector3(0,0,size.z);
				
					vert8 = vertex[preterrain1.neighbor.top].vertices[x+resolution]+
					new Vector3(0,0,size.z);
				
					vert6 = vertex[preterrain1.neighbor.top].vertices[x+1+resolution]+
					new Vector3(0,0,size.z);
				}
				else
				{
					has_vert7=false;
					has_vert8=false;
					has_vert6=false;
				}
				vert3 = vertex[preterrain1.index].vertices[x-1+resolution*(resolution-2)];
				
				vert9 = vertex[preterrain1.index].vertices[x+1+resolution*(resolution-2)];
				vert1 = vertex[preterrain1.index].vertices[x-1+resolution*(resolution-1)];
				
				vert2 = vertex[preterrain1.index].vertices[x+1+resolution*(resolution-1)];
			}
			
			vert5 = vertex[preterrain1.index].vertices[x+resolution*(resolution-2)];
			vert4 = vertex[preterrain1.index].vertices[x+resolution*(resolution-1)];
			
			
			// c is never zero: has_vert9 is only cleared at the right corner and has_vert3 only
			// at the left, so at least one of the first two faces always counts.
			if (has_vert3)
			{
				normal_sum += (Vector3.Cross(vert3-vert4, vert5-vert4));
				c++;
			}

			if (has_vert9)
			{
				normal_sum += (Vector3.Cross(vert5-vert4, vert9-vert4));
				c++;
			}

			if (has_vert3&&has_vert1)
			{
				normal_sum += (Vector3.Cross(vert1-vert4, vert3-vert4) );
				c++;
			}
			if (has_vert9&&has_vert2)
			{
				normal_sum += (Vector3.Cross(vert9-vert4, vert2-vert4) );
				c++;
			}
			if (has_vert7&&has_vert1)
			{
				normal_sum += (Vector3.Cross(vert7-vert4, vert1-vert4));
				c++;
			}
			if (has_vert2&&has_vert6)
			{
				normal_sum += (Vector3.Cross(vert2-vert4, vert6-vert4));
				c++;
			}
			if (has_vert7&&has_vert8)
			{
				normal_sum += (Vector3.Cross(vert8-vert4, vert7-vert4));
				c++;
			}
			if (has_vert6&&has_vert8)
			{
				normal_sum += (Vector3.Cross(vert6-vert4, vert8-vert4));
				c++;
			}

			
			Vector3 normal1 = normal_sum/c;
			normal1=(normal1.normalized);
			normal1 = -normal1;
			
			normal.normal=(normal1);
			
			// Heights come from vert1 and vert2, one step either side; a missing side falls back
			// to the centre vert4. Only the left corner clears has_vert1 and only the right clears
			// has_vert2, so one side is always real. Example: x = 0 with no left tile, vert4.y 5,
			// vert2.y 8, space 1 gives run 1 and rise 3, about (0.32, 0.95, 0, 0).
			if (has_vert1)
			{
				left_height = vert1.y;
			}
			else
			{
				left_height = vert4.y;
			}
		
			if (has_vert2)
			{
				right_height = vert2.y;
			}
			else
			{
				right_height = vert4.y;
			}
			

			normal.tangent = new Vector4((has_vert1&&has_vert2 ? 2 : 1)*space,right_height-left_height,0,0).normalized-new Vector4(0,0,0,1);
			
			
			return normal;
			
		}
		
		
		/// <summary>
		/// Works on the vertex in the tile's bottom row (z = 0) at column x. The tile below
		/// supplies its row resolution-2, moved down by size.z, since its last row lies on this
		/// row. The corners mirror the top method: the right tile's rows 0 and 1 and the
		/// bottom-right tile at x = resolution-1, the left tile and bottom-left tile at x = 0.
		/// </summary>
		public virtual normal_class calc_normal_border_bottom(terrain_class preterrain1,float space,List<vertex_class> vertex,int x,int resolution,Vector3 size)
		{	
		
			normal_class normal = new normal_class();	
			


			// Centre is vert4; row 1 holds vert5, vert6, vert3 from left to right, row 0 holds
			// vert7, vert4, vert9, and the row below, from the bottom tile, vert1, vert2, vert8.
			Vector3 vert5 = new Vector3();
			Vector3 vert1 = new Vector3();
			Vector3 vert2 = new Vector3();
			Vector3 vert8 = new Vector3();
			Vector3 vert6 = new Vector3();
			Vector3 vert7 = new Vector3();
			Vector3 vert9 = new Vector3();
			Vector3 vert3 = new Vector3();
			Vector3 vert4 = new Vector3();
		
			
			bool has_vert1=true;
			bool has_vert2=true;
			bool has_vert8=true;
			bool has_vert5=true;

			bool has_vert7=true;
			bool has_vert3=true;
			bool has_vert9=true;
		
			Vector3 normal_sum= Vector3.zero;
		
			float c=0;

			float left_height = 0;
			float right_height = 0;
			
			if (x+1>resolution-1)
			{// if at the right
			
				if (preterrain1.neighbor.right>-1)

				{
					// Column 1 of rows 0 and 1 in the right tile, one step right of this tile's
					// last column.
					vert9 = vertex[preterrain1.neighbor.right].vertices[1]+
					new Vector3(size.x,0,0);
				
					vert3 = vertex[preterrain1.neighbor.right].vertices[1+resolution]+
					new Vector3(size.x,0,0);

					if (preterrain1.neighbor.bottom_right>-1)
					{
						// Point (1, resolution-2) of the bottom-right tile, moved one tile width
						// right and one tile depth down.
						vert8 = vertex[preterrain1.neighbor.bottom_right].vertices[1+resolution*(resolution-2)]+
						new Vector3(size.x,0,-size.z);
					}
					else
					{	
						has_vert8=false;
					}

				}
				else
				{
					has_vert8=false;					
					has_vert9=false;
					has_vert3=false;
				}
				if (preterrain1.neighbor.bottom>-1)
				{
				
					vert1 = vertex[preterrain1.neighbor.bottom].vertices[x-1+resolution*(resolution-2)]-
					new Vector3(0,0,size.z);
				
					vert2 = vertex[preterrain1.neighbor.bottom].vertices[x+resolution*(resolution-2)]-
					new Vector3(0,0,size.z);
				}
				else
				{
					has_vert1=false;
					has_vert2=false;	
				}
				vert5 = vertex[preterrain1.index].vertices[x-1+resolution*1];
				
				
				vert7 = vertex[preterrain1.index].vertices[x-1+resolution*0];
			}
			else
			if (x-1<0)
			{//if at the left
				if (preterrain1.neighbor.left>-1)
				{
				
					vert5 = vertex[preterrain1.neighbor.left].vertices[resolution-2+resolution*1]-
					new Vector3(size.x,0,0);
					
					if (preterrain1.neighbor.bottom_left>-1)
					{
					
						// Subtracting (size.x, 0, size.z) moves the bottom-left point one tile
						// left and one tile down.
						vert1 = vertex[preterrain1.neighbor.bottom_left].vertices[resolution-2+resolution*(resolution-2)]-
						new Vector3(size.x,0,size.z);
					}
					else
					{
						has_vert1=false;
					
					}
				
					vert7 = vertex[preterrain1.neighbor.left].vertices[resolution-2+resolution*0]-
					new Vector3(size.x,0,0);
				}
				else
				{
					has_vert1=false;
					has_vert7=false;
					has_vert5=false;

				}
				
				if (preterrain1.neighbor.bottom>-1)
				{
				
					vert2 = vertex[preterrain1.neighbor.bottom].vertices[x+resolution*(resolution-2)]-
					new Vector3(0,0,size.z);
				
					vert8 = vertex[preterrain1.neighbor.bottom].vertices[x+1+resolution*(resolution-2)]-
					new Vector3(0,0,size.z);
				}
				else
				{
					has_vert2=false;
					has_vert8=false;
				}
				
				
				vert3 = vertex[preterrain1.index].vertices[x+1+resolution];
				
				vert9 = vertex[preterrain1.index].vertices[x+1];
				
				
			}
			else
			{//if not at the left
				// Away from the corners only the tile below is needed; the other ring points all
				// lie in rows 0 and 1 of this tile.
				if (preterrain1.neighbor.bottom>-1)
				{
				
					vert1 = vertex[preterrain1.neighbor.bottom].vertices[x-1+resolution*(resolution-2)]-
					new Vector3(0,0,size.z);
				
					vert2 = vertex[preterrain1.neighbor.bottom].vertices[x+resolution*(resolution-2)]-
					new Vector3(0,0,size.z);
				
					vert8 = vertex[preterrain1.neighbor.bottom].vertices[x+1+resolution*(resolution-2)]-
					new Vector3(0,0,size.z);
				}
				else
				{
					has_vert1=false;
					has_vert2=false;
					has_vert8=false;
				}
				
				
				vert5 = vertex[preterrain1.index].vertices[x-1+resolution];
				
				vert9 = vertex[preterrain1.index].vertices[x+1];	

				vert7 = vertex[preterrain1.index].vertices[x-1];
				
				
				vert3 = vertex[preterrain1.index].vertices[x+1+resolution];
				
			}
			
			
			vert4 = vertex[preterrain1.index].vertices[x];
			
			vert6 = vertex[preterrain1.index].vertices[x+resolution];
			
			
			// As in the other two methods, each face is a triangle fanned from the centre to two
			// adjacent ring points, counted only when both points exist.
			if (has_vert1&&has_vert2)
			{
				normal_sum += (Vector3.Cross(vert1-vert4, vert2-vert4));
				c++;
			}
			
			if (has_vert8&&has_vert2)
			{
				normal_sum += (Vector3.Cross(vert2-vert4, vert8-vert4) );
				c++;
			}


			if (has_vert1&&has_vert7)
			{
				normal_sum += (Vector3.Cross(vert7-vert4, vert1-vert4));
				c++;
			}

			if (has_vert8&&has_vert9)
			{
				normal_sum += (Vector3.Cross(vert8-vert4, vert9-vert4));
				c++;
			}
			

			if (has_vert5&&has_vert7)
			{
			normal_sum += (Vector3.Cross(vert5-vert4, vert7-vert4));
				c++;
			}
			
			if (has_vert9&&has_vert3)
			{
				normal_sum += (Vector3.Cross(vert9-vert4, vert3-vert4));
				c++;
			}
			
			if (has_vert5)
			{
				normal_sum += (Vector3.Cross(vert6-vert4, vert5-vert4));
				c++;
			}
			
			
			if (has_vert3)
			{
				normal_sum += (Vector3.Cross(vert3-vert4, vert6-vert4));
				c++;
			}

			
			// c is never zero: has_vert5 is only cleared at the left corner and has_vert3 only
			// at the right, so at least one of the last two faces always counts.
			Vector3 normal1 = normal_sum/c;
			
			
			normal1=(normal1.normalized);
			
			normal1 = -normal1;
			
			normal.normal=(normal1);
			
			// vert7 and vert9 flank the centre in row 0; has_vert7 is only cleared at the left
			// corner and has_vert9 only at the right, so at least one side is real and the run is
			// 2 or 1 steps.
			if (has_vert7)
			{
				left_height = vert7.y;
			}
			else
			{
				left_height = vert4.y;
			}
			
			if (has_vert9)
			{
				right_height = vert9.y;
			}
			else
			{
				right_height = vert4.y;
			}

			normal.tangent = new Vector4((has_vert7&&has_vert9 ? 2 : 1)*space,right_height-left_height,0,0).normalized-new Vector4(0,0,0,1);
			
			
			return normal;
		
		}
		
		
		
	/// <summary>
	/// Stores the list position of each of the eight surrounding tiles, or -1 when search_tile
	/// finds none or an inactive one, so no index from an earlier layout survives. top is tile_z+1 and bottom is
	/// tile_z-1 (+z and -z, as calc_normal_border_top and _bottom read them). Entries without a
	/// terrain are skipped and keep their old values.
	/// </summary>
	public virtual void set_terrains_neighbor()
	{
		int neighbor_index=0;
		
		for (int t=0; t<terrains.Count ; t++)
		{		
			if (terrains[t].terrain)
			{
				neighbor_index = search_tile((int)(terrains[t].tile_x-1),(int)terrains[t].tile_z);
				// An inactive tile counts as no neighbor, so the border normals treat that side as
				// open and sum fewer faces.
				if (neighbor_index!=-1 && terrains[neighbor_index].active)
				{
					terrains[t].neighbor.left = neighbor_index;
				}
				else
				{
					terrains[t].neighbor.left = -1;
				}
				
				neighbor_index = search_tile((int)terrains[t].tile_x,(int)(terrains[t].tile_z+1));
				if (neighbor_index!=-1 && terrains[neighbor_index].active)
				{
					terrains[t].neighbor.top = neighbor_index;
				}
				else
				{
					terrains[t].neighbor.top = -1;
				}				
				
				neighbor_index = search_tile((int)(terrains[t].tile_x+1),(int)terrains[t].tile_z);
				if (neighbor_index!=-1 && terrains[neighbor_index].active)
				{
					terrains[t].neighbor.right = neighbor_index;
				}
				else
				{
					terrains[t].neighbor.right = -1;
				}
						
				neighbor_index = search_tile((int)terrains[t].tile_x,(int)(terrains[t].tile_z-1));
				if (neighbor_index!=-1 && terrains[neighbor_index].active)
				{
					terrains[t].neighbor.bottom = neighbor_index;
				}
				else
				{
					terrains[t].neighbor.bottom = -1;
				}
																
				neighbor_index = search_tile((int)(terrains[t].tile_x+1),(int)(terrains[t].tile_z-1));
				if (neighbor_index!=-1 && terrains[neighbor_index].active)
				{
					terrains[t].neighbor.bottom_right = neighbor_index;
				}
				else
				{
					terrains[t].neighbor.bottom_right = -1;
				}

				neighbor_index = search_tile((int)(terrains[t].tile_x-1),(int)(terrains[t].tile_z-1));
				if (neighbor_index!=-1 && terrains[neighbor_index].active)
				{
					terrains[t].neighbor.bottom_left = neighbor_index;
				}
				else
				{
					terrains[t].neighbor.bottom_left = -1;
				}

				neighbor_index = search_tile((int)(terrains[t].tile_x+1),(int)(terrains[t].tile_z+1));
				if (neighbor_index!=-1 && terrains[neighbor_index].active)
				{
					terrains[t].neighbor.top_right = neighbor_index;
				}
				else
				{
					terrains[t].neighbor.top_right = -1;
				}

				neighbor_index = search_tile((int)(terrains[t].tile_x-1),(int)(terrains[t].tile_z+1));
				if (neighbor_index!=-1 && terrains[neighbor_index].active)
				{
					terrains[t].neighbor.top_left = neighbor_index;
				}
				else
				{
					terrains[t].neighbor.top_left = -1;
				}							
				// self and index hold this tile's own position; the border methods read
				// vertex[preterrain1.index] and vertex[neighbor.*], so the vertex list has to
				// follow the order of terrains. All these values are list positions, so reordering
				// terrains leaves them pointing at other tiles until this runs again.
				terrains[t].neighbor.self = t;
				terrains[t].index = t;	
			}
		}
	}
		
		
		/// <summary>
		/// Walks every prelayer, layer and prefilter entry; for RawHeightmap filters it loads each
		/// referenced raw file once and sets its auto scale, then hands every filter to
		/// load_raw_subfilter. Bad entries are removed during the walk, and the loop counters step
		/// back after each removal so the entry that slides into the freed slot is not skipped.
		/// </summary>
		public virtual void load_raw_heightmaps()
	{
		
		ulong file_size=0;
		ulong expected_size = 0;
				
		for (int pr=0; pr<prelayers.Count ; pr++)
		{
			for (int la=0; la<prelayers[pr].layer.Count ; la++)
			{
				for (int fi=0; fi<prelayers[pr].layer[la].prefilter.filter_index.Count ; fi++)
				{
					filter_class filter1 =  filter[prelayers[pr].layer[la].prefilter.filter_index[fi]];	

							if (filter1.type==condition_type_enum.RawHeightmap)
							{
								for (int raw=0; raw<filter1.raw.file_index.Count ; raw++)
								{		
										// -1 marks an empty slot; it is removed without touching
										// raw_files.
										if ( filter1.raw.file_index[raw] >-1 )
										{
										
											// A file shared by several filters is read from disk
											// only the first time, since loaded stays true
											// afterwards.
											if (raw_files[filter1.raw.file_index[raw]].loaded ==  false)
											{
												if (raw_files[filter1.raw.file_index[raw]].exists()==false)
												{
													// The component can be its own base: its list is then erased once, below.
													if (script_base!=null && script_base!=this)
													{
														script_base.erase_raw_file(filter1.raw.file_index[raw]);
													}

													erase_raw_file(filter1.raw.file_index[raw]);
													filter1.raw.file_index.RemoveAt(raw);
													// raw-- cancels the coming raw++, so the entry that
													// moved into this slot is read next.
													raw--;
													if (filter1.raw.file_index.Count==0)
													{
														// Once the filter holds no files it is erased, and
														// fi-- makes the next pass read position fi again.
														erase_filter(fi,prelayers[pr].layer[la].prefilter);
														fi--;
													}
													
													continue;
												}
												raw_files[filter1.raw.file_index[raw]].bytes =  System.IO.File.ReadAllBytes(raw_files[filter1.raw.file_index[raw]].file);
												file_size=(ulong)raw_files[filter1.raw.file_index[raw]].bytes.Length;
												// Two bytes per sample, so a 513x513 map must be
												// 513*513*2 = 526338 bytes; any other length, larger
												// or smaller, is rejected.
												expected_size=(ulong)(raw_files[filter1.raw.file_index[raw]].resolution.x*raw_files[filter1.raw.file_index[raw]].resolution.y*2);
												if ( file_size!=expected_size)
												{
													// The logged size assumes a square file: 524288
													// bytes halves to 262144, whose root 512 prints as
													// 512x512.
													Debug.Log("Prelayer"+pr+" -> Layer"+la+" -> Filter"+raw+"\nThe Raw Heightmap file '"+raw_files[filter1.raw.file_index[raw]].file+"' has a lower resolution than selected. Please check the File size. It should be X*Y*2 = "+raw_files[filter1.raw.file_index[raw]].resolution.x+"*"+raw_files[filter1.raw.file_index[raw]].resolution.y+"*2 = "+(raw_files[filter1.raw.file_index[raw]].resolution.x*raw_files[filter1.raw.file_index[raw]].resolution.y*2)+" Bytes ("+raw_files[filter1.raw.file_index[raw]].resolution.x+"*"+raw_files[filter1.raw.file_index[raw]].resolution.y+" resolution). But the File size is "+raw_files[filter1.raw.file_index[raw]].bytes.Length+" Bytes ("+Mathf.Round(Mathf.Sqrt(raw_files[filter1.raw.file_index[raw]].bytes.Length/2))+"x"+Mathf.Round(Mathf.Sqrt(raw_files[filter1.raw.file_index[raw]].bytes.Length/2))+" resolution).");
													
													erase_raw_file(filter1.raw.file_index[raw]);
													filter1.raw.file_index.RemoveAt(raw);
													raw--;
													if (filter1.raw.file_index.Count==0)
													{
														erase_filter(fi,prelayers[pr].layer[la].prefilter);
														fi--;
													}
													continue;												
												}
												
												// Set only after the size check passes, so a
												// rejected file is never marked loaded.
												raw_files[filter1.raw.file_index[raw]].loaded = true;
											}
											
											// Prelayer 0 with an inactive prearea takes its area
											// from the first terrain's prearea; every other case
											// uses the prelayer's own. terrains[0] is read either
											// way, so terrains must not be empty.
											if (pr==0&&prelayers[0].prearea.active==false)
											{
												filter1.raw.set_raw_auto_scale(terrains[0],terrains[0].prearea.area_old,raw_files,raw);
											}
											else
											{
												filter1.raw.set_raw_auto_scale(terrains[0],prelayers[pr].prearea.area_old,raw_files,raw);
											}
											
										}
										else 
										{
											filter1.raw.file_index.RemoveAt(raw);
											raw--;
											if (filter1.raw.file_index.Count==0)
											{
												erase_filter(fi,prelayers[pr].layer[la].prefilter);
												fi--;
											}
										}
										

								}	
							}
							
							// Called for every filter whatever its type; load_raw_subfilter picks
							// out the RawHeightmap subfilters itself.
							load_raw_subfilter(filter1,pr,la);
					
				}
			}
		}
	}
	
	
		/// <summary>
		/// Same load, size check and removal steps as load_raw_heightmaps, applied to the
		/// subfilters in filter1.presubfilter; count_prelayer1 and count_layer1 only label the log
		/// message and choose the area for auto scale.
		/// </summary>
		public virtual void load_raw_subfilter(filter_class filter1,int count_prelayer1,int count_layer1)
		{
			ulong file_size=0;
			ulong expected_size = 0;
		
			for (int su=0; su<filter1.presubfilter.subfilter_index.Count ; su++)
			{
				subfilter_class  subfilter1 = subfilter[filter1.presubfilter.subfilter_index[su]];
				
				if ( subfilter1.type==condition_type_enum.RawHeightmap)
				{
					for (int raw=0; raw<subfilter1.raw.file_index.Count ; raw++)
					{		
						if ( subfilter1.raw.file_index[raw] >-1 )
						{	
							if (raw_files[subfilter1.raw.file_index[raw]].loaded ==  false)
							{
								if (raw_files[subfilter1.raw.file_index[raw]].exists()==false)
								{
									// When script is another component, its raw file entry is
									// erased too.
									if (script!=this) script.erase_raw_file(subfilter1.raw.file_index[raw]);
									erase_raw_file(subfilter1.raw.file_index[raw]);
									subfilter1.raw.file_index.RemoveAt(raw);
								
									raw--;
									if (subfilter1.raw.file_index.Count==0)
									{
										// With no files left the subfilter is erased and su steps
										// back so position su is read again.
										erase_subfilter(su,filter1.presubfilter);
										su--;
									}
									continue;

								}
								
									raw_files[subfilter1.raw.file_index[raw]].bytes =  System.IO.File.ReadAllBytes(raw_files[subfilter1.raw.file_index[raw]].file);
												
								file_size=(ulong)raw_files[subfilter1.raw.file_index[raw]].bytes.Length;
								expected_size=(ulong)(raw_files[subfilter1.raw.file_index[raw]].resolution.x*raw_files[subfilter1.raw.file_index[raw]].resolution.y*2);
												
								if ( file_size!=expected_size)
								{
									Debug.Log("Prelayer"+count_prelayer1+" -> Layer"+count_layer1+" -> subfilter"+raw+"\nThe Raw Heightmap file '"+raw_files[subfilter1.raw.file_index[raw]].file+"' has a lower resolution than selected. Please check the File size. It should be X*Y*2 = "+raw_files[subfilter1.raw.file_index[raw]].resolution.x+"*"+raw_files[subfilter1.raw.file_index[raw]].resolution.y+"*2 = "+(raw_files[subfilter1.raw.file_index[raw]].resolution.x*raw_files[subfilter1.raw.file_index[raw]].resolution.y*2)+" Bytes ("+raw_files[subfilter1.raw.file_index[raw]].resolution.x+"*"+raw_files[subfilter1.raw.file_index[raw]].resolution.y+" resolution). But the File size is "+raw_files[subfilter1.raw.file_index[raw]].bytes.Length+" Bytes ("+Mathf.Round(Mathf.Sqrt(raw_files[subfilter1.raw.file_index[raw]].bytes.Length/2))+"x"+Mathf.Round(Mathf.Sqrt(raw_files[subfilter1.raw.file_index[raw]].bytes.Length/2))+" resolution).");
													
									erase_raw_file(subfilter1.raw.file_index[raw]);
									subfilter1.raw.file_index.RemoveAt(raw);
									raw--;
									if (subfilter1.raw.file_index.Count==0)
									{
										erase_subfilter(su,filter1.presubfilter);
										su--;
									}
									continue;												
								}

									raw_files[subfilter1.raw.file_index[raw]].loaded = true;
							}
												
							if (count_prelayer1==0&&prelayers[0].prearea.active==false)
							{
								subfilter1.raw.set_raw_auto_scale(terrains[0],terrains[0].prearea.area_old,raw_files,raw);
											
							}
							else
							{
								subfilter1.raw.set_raw_auto_scale(terrains[0],prelayers[count_prelayer1].prearea.area_old,raw_files,raw);
											
							}			
						}
						else 
						{
							// -1 slots are dropped here too, with su stepped back if the subfilter
							// empties.
							subfilter1.raw.file_index.RemoveAt( raw);
											raw--;
											if (subfilter1.raw.file_index.Count==0)
											{
												erase_subfilter(su,filter1.presubfilter);
												su--;
											}
						}
									
					}
				}
			}
		}
}

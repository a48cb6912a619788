/*
 * Builds, finds and arranges the grid of Unity terrain tiles held in the terrains list, and
 * prepares per-terrain output buffers during generation. Tiles are either created from the
 * settings of terrains[0] or a template (create_terrain, create_terrain2), or gathered and sorted
 * into row-major tile order (AutoSearchTerrains, AutoSearchTiles), with GetTerrainsArea giving the
 * world rectangle they cover. The stored tile_x, tile_z and tiles values then drive placement in
 * FitTerrainTiles or fit_terrain_tiles and neighbor wiring in set_neighbor2 through search_tile.
 * During generation find_terrain moves prelayer.count_terrain to the next active terrain, sizes
 * the shared heights and grass_detail buffers, and merges saved maps through load_tree and
 * load_grass.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

using Object= UnityEngine.Object;
using Regex= System.Text.RegularExpressions.Regex;
using RegexOptions= System.Text.RegularExpressions.RegexOptions;

public partial class terraincomposer_save : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Rebuilds the list as a tiles.x by tiles.y grid in row order: tile (0,0) reuses entry 0 and
	/// every other tile is a copy_terrain of entry 0 appended to the list, so for tiles (3,2) tile
	/// (i,z) lands at index z*3+i and six entries result. Each tile gets its own GameObject whose
	/// Terrain and TerrainCollider share one new TerrainData; positions are set only at the end.
	/// </summary>
	public virtual void create_terrain(terrain_class preterrain, UnityEngine.Vector2 tiles) //create terrain tiles
	{
		int count=0;

		// Entry 0 must still exist after these two calls, since every later step reads its size,
		// material and settings.
		DeleteTerrain(terrains[0]);
		clear_terrain_list(true);

		// Zero size components fall back to 1000 x 500 x 1000 so the new TerrainData never gets a
		// zero extent.
		if(terrains[0].size.x == 0) {terrains[0].size.x = 1000;}

		if(terrains[0].size.y == 0) {terrains[0].size.y = 500;}

		if(terrains[0].size.z == 0) {terrains[0].size.z = 1000;}

		for (int z=0; z<tiles.y; z++)
		{
			for (int i=0; i<tiles.x; i++)
			{
				// count is the last list index: the fresh copy, or entry 0 itself for tile (0,0)
				// when the list then holds only that entry.
				if(!((i==0)&&(z==0))) {terrains.Add(new terrain_class());}
				count = terrains.Count-1;
				if(!((i==0)&&(z==0))) {terrains[count] = copy_terrain(terrains[0]);}

				terrains[count].tile_x = i;
				terrains[count].tile_z = z;
				terrains[count].tiles = tiles;
				terrains[count].index = count;

				UnityEngine.GameObject terraincomposer_terrain = new UnityEngine.GameObject();
				if(terrain_parent){terraincomposer_terrain.transform.parent = terrain_parent;}

				UnityEngine.Terrain terrain1 = (UnityEngine.Terrain)terraincomposer_terrain.AddComponent(typeof(UnityEngine.Terrain));
				UnityEngine.TerrainCollider terrain_collider = (UnityEngine.TerrainCollider)terraincomposer_terrain.AddComponent(typeof(UnityEngine.TerrainCollider));

				// For i=2 and z=1 the suffix is "_x2_y1".
				string tile_name = "_x"+i.ToString()+"_y"+z.ToString();

				terrain1.name = terrain_scene_name+tile_name;

				UnityEngine.TerrainData terrain_data = new UnityEngine.TerrainData();

				// All tiles take entry 0's size, so the grid spacing is uniform.
				terrain_data.size = terrains[0].size;
				terrain1.terrainData=terrain_data;
				terrain_collider.terrainData=terrain_data;
				terrains[count].terrain=terrain1;

				set_terrain_splat_textures(terrains[count],terrains[count]);
				set_terrain_trees(terrains[count]);
				set_terrain_details(terrains[count]);

				set_terrain_settings(terrains[count],"(all)");

				// On the first tile entry 0's terrain was assigned just above, so the template
				// read here is never from a missing terrain.
				if(settings.copy_terrain_material)
				{
					terrain1.materialTemplate = terrains[0].terrain.materialTemplate;
				}

				set_terrain_parameters(terrains[count],terrains[0]);
				get_terrain_parameter_settings(terrains[count]);

				terrains[count].foldout = false;

				if(terrains[0].rtp_script)
				{
					assign_rtp_single(terrains[count]);
				}
			}
		}

		// Placement and neighbor links use preterrain's own size and tiles values, not the tiles
		// argument.
		FitTerrainTiles (preterrain,true);

	}

	/// <summary>
	/// Creates length terrains and stores them from list slot name_number-1 onward, so name_number
	/// is one-based; length 3 with name_number 2 fills slots 1, 2 and 3 and names the objects with
	/// suffixes 2, 3 and 4.
	/// </summary>
	public virtual void create_terrain2(terrain_class preterrain1,int length,int name_number) //create only one terrain
	{
		for (int i = 0; i<length; i++)
		{
			// The fallback sizes are written into preterrain1 itself, so the caller's template
			// keeps them afterwards.
			if(preterrain1.size.x == 0) {preterrain1.size.x = 1000;}
			if(preterrain1.size.y == 0) {preterrain1.size.y = 500;}
			if(preterrain1.size.z == 0) {preterrain1.size.z = 1000;}

			UnityEngine.TerrainData data = new UnityEngine.TerrainData();

			// The template's resolution fields are cast to int for TerrainData; detail resolution
			// also takes the per-patch value.
			data.heightmapResolution = (int)preterrain1.heightmap_resolution;
			data.baseMapResolution = (int)preterrain1.basemap_resolution;
			data.alphamapResolution = (int)preterrain1.splatmap_resolution;
			data.SetDetailResolution((int)preterrain1.detail_resolution, (int)preterrain1.detail_resolution_per_patch);
			data.size = preterrain1.size;

			//create terrain
			UnityEngine.GameObject Terrain_GameObject = UnityEngine.Terrain.CreateTerrainGameObject(data);

			//set parent if any
			if(preterrain1.parent){Terrain_GameObject.transform.parent = preterrain1.parent;}

			UnityEngine.Terrain terrain= (UnityEngine.Terrain)Terrain_GameObject.GetComponent(typeof(UnityEngine.Terrain));

			terrain.name =terrain_scene_name+(i+name_number);

			// The list grows by one entry when the target slot lies past its end.
			if(terrains.Count<i+name_number)
			{
				set_terrain_length(terrains.Count+1);
			}
			terrains[i+name_number-1].terrain = terrain;

			//set terrain parameters
			if(i!=0)
			{
				// Terrains after the first copy parameters from the first one made in this call
				// (slot name_number-1); the first applies its own.
				set_terrain_parameters(terrains[i+name_number-1],terrains[name_number-1]);
			}
			else
			{
				set_terrain_parameters(terrains[i+name_number-1],terrains[i+name_number-1]);
			}

			get_terrain_settings(terrains[i+name_number-1],"(res)(con)(fir)");

			terrains[i+name_number-1].tile_x = 0;
			terrains[i+name_number-1].tile_z = 0;
			terrains[i+name_number-1].tiles = new UnityEngine.Vector2(1,1);
			// Each new terrain is a lone 1x1 tile centred on the origin, e.g. size 1000 x 1000
			// gives (-500, 0, -500), so several created in one call overlap.
			terrains[i+name_number-1].terrain.transform.position = new UnityEngine.Vector3(-(preterrain1.size.x)/2,0,-(preterrain1.size.z)/2);

			terrains[i+name_number-1].prearea.max();
		}

		// After the loop the template is pushed out through the set_all_ calls;
		// set_all_terrain_splat_textures with copy true gives every assigned terrain preterrain1's
		// splat textures, not only the new ones.
		set_all_terrain_area(preterrain1);
		set_all_terrain_splat_textures(preterrain1,true,true);
		assign_all_terrain_splat_alpha();
		set_all_terrain_trees(preterrain1);
		set_all_terrain_details(preterrain1);
	}

	public virtual void assign_all_terrain_splat_alpha() //get all terrains alphatexture
	{
		for(int i=0; i<terrains.Count; i++)
		{
			assign_terrain_splat_alpha(terrains[i]);
		}
	}

	/// <summary>
	/// Reads the alphamapTextures property through reflection, trying a public then a non-public
	/// instance lookup, and stores it in splat_alpha; the as cast yields null for any other type,
	/// and terrains without a splat prototype are skipped, leaving splat_alpha unchanged.
	/// </summary>
	public virtual void assign_terrain_splat_alpha(terrain_class preterrain1) //assign alphtexture from terrain
	{
		if(preterrain1.terrain&&preterrain1.terrain.terrainData&&preterrain1.terrain.terrainData.splatPrototypes.Length>=1)
		{
			Type terrainDataType = preterrain1.terrain.terrainData.GetType();
			PropertyInfo pi = terrainDataType.GetProperty("alphamapTextures",BindingFlags.Instance|BindingFlags.Public);
			if(pi==null)
			{
				pi = terrainDataType.GetProperty("alphamapTextures",BindingFlags.Instance|BindingFlags.NonPublic);
			}
			if(pi!=null)
			{
				preterrain1.splat_alpha = pi.GetValue(preterrain1.terrain.terrainData,null) as UnityEngine.Texture2D[];
			}
			else
			{
				UnityEngine.Debug.LogError("Can't access alphamapTexture directly...");
			}
		}
	}

	/// <summary>
	/// Seeds Unity's global random generator so a seed repeats its offsets, then gives each layer
	/// of prelayers[0] with the matching output an offset whose two components are both drawn from
	/// the range offset.x to offset.y, so offset is a min/max pair; offset_middle gets the same
	/// value.
	/// </summary>
	public virtual void randomize_layer_offset(layer_output_enum layer_output,UnityEngine.Vector2 offset,int seed) //random offset
	{
		UnityEngine.Random.seed = seed;

		for (int i=0; i<prelayers[0].layer.Count; i++)
		{
			if(prelayers[0].layer[i].output==layer_output)
			{
				prelayers[0].layer[i].offset = new UnityEngine.Vector2(UnityEngine.Random.Range(offset.x,offset.y),UnityEngine.Random.Range(offset.x,offset.y));
				prelayers[0].layer[i].offset_middle = prelayers[0].layer[i].offset;
			}
		}
	}

	/// <summary>
	/// Admits every scene Terrain whose name holds a digit: the digits are pulled out (e.g.
	/// "Terrain 12b" gives "12") and only a successful parse adds it, an empty digit string
	/// failing; the number is not used for order, which stays that of FindObjectsOfType.
	/// </summary>
	public virtual void set_auto_terrain() //search for terrains with a number in their name and add them to the terrain list
	{
		UnityEngine.Terrain[] terrainObjects = (UnityEngine.Terrain[])Object.FindObjectsOfType(typeof(UnityEngine.Terrain));

		// With no terrain in the scene the list is kept as is, but the popup and text below are
		// still refreshed.
		if(terrainObjects.Length>0)
		{
			terrains.Clear();

			for(int i = 0; i<terrainObjects.Length; i++)
			{
				string s = terrainObjects[i].name;

				string value = Regex.Replace(s, "[^0-9]", string.Empty);

				float result = 0;

				if (Single.TryParse(value, out result))
				{
					terrains.Add(new terrain_class());
					terrains[terrains.Count-1].terrain = terrainObjects[i];
					terrains[terrains.Count-1].name = terrains[terrains.Count-1].terrain.name;
					terrains[terrains.Count-1].index = terrains.Count-1;
					get_terrain_settings(terrains[terrains.Count-1],"(all)(fir)(spl)(tre)");
				}
			}
		}

		set_smooth_tool_terrain_popup();
		set_terrain_text();
	}

	/// <summary>
	/// Collects terrains under terrainSearchParent, or from the whole scene, gives each one a tile
	/// from its offset to the bounding rectangle, and rebuilds the list in row-major order. A
	/// terrain at x=0 in an area starting at x=-1000 with 1000-wide tiles gets tile.x =
	/// round(1000/1000) = 1. Only the first terrain found for a cell is added, and one whose tile
	/// lies outside the grid is left out.
	/// </summary>
	public virtual void AutoSearchTerrains() //search for terrains and add them ordered by tile to the terrain list
	{
		UnityEngine.Rect terrain_area = new UnityEngine.Rect();
		UnityEngine.Vector2 terrain_tile = new UnityEngine.Vector2();
		UnityEngine.Vector2 terrain_tiles = UnityEngine.Vector2.zero;

		List<TempTerrain_Class> temp_terrains = new List<TempTerrain_Class>();

		UnityEngine.Terrain[] terrainObjects;

		if(terrainSearchParent!=null)
		{
			terrainObjects = terrainSearchParent.GetComponentsInChildren<UnityEngine.Terrain>();
		}
		else
		{
			terrainObjects = (UnityEngine.Terrain[])Object.FindObjectsOfType(typeof(UnityEngine.Terrain));
		}

		if(terrainObjects.Length>0)
		{
			terrains.Clear();

			terrain_area = GetTerrainsArea(terrainObjects);

			// Grid size is the area over the first terrain's size, rounded: a 3000 x 2000 area of
			// 1000-unit tiles gives 3 by 2, so terrainObjects[0] needs TerrainData.
			terrain_tiles.x = UnityEngine.Mathf.Round(terrain_area.width/terrainObjects[0].terrainData.size.x);
			terrain_tiles.y = UnityEngine.Mathf.Round(terrain_area.height/terrainObjects[0].terrainData.size.z);

			foreach(UnityEngine.Terrain t in terrainObjects)
			{
				terrain_tile.x = UnityEngine.Mathf.Round((t.transform.position.x-terrain_area.xMin)/t.terrainData.size.x);
				terrain_tile.y = UnityEngine.Mathf.Round((t.transform.position.z-terrain_area.yMin)/t.terrainData.size.z);
				temp_terrains.Add(new TempTerrain_Class(t,terrain_tile));
			}

			for(int j = 0; j<terrain_tiles.y; j++)
			{
				for(int i = 0; i<terrain_tiles.x; i++)
				{
					for(int t = 0; t<temp_terrains.Count; t++)
					{
						if(i==temp_terrains[t].tile.x&&j==temp_terrains[t].tile.y)
						{
							terrains.Add(new terrain_class());
							terrains[terrains.Count-1].terrain = temp_terrains[t].terrain;
							terrains[terrains.Count-1].tile_x = temp_terrains[t].tile.x;
							terrains[terrains.Count-1].tile_z = temp_terrains[t].tile.y;
							terrains[terrains.Count-1].tiles = terrain_tiles;
							get_terrain_settings(terrains[terrains.Count-1],"(all)(fir)(spl)(tre)");

							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Reorders the current entries into row-major tile order without searching the scene. The
	/// first entry with a terrain and TerrainData sets the tile size; every entry gets the grid
	/// size, and those with a terrain get tile_x/tile_z from their position. Entries without a
	/// terrain keep their old tile values and are placed by them, and entries matching no cell drop
	/// out of the rebuilt list.
	/// </summary>
	public virtual void AutoSearchTiles() //search for terrain tiles without a terrain
	{
		UnityEngine.Rect terrain_area = new UnityEngine.Rect();
		UnityEngine.Vector2 terrain_tile = new UnityEngine.Vector2();
		UnityEngine.Vector2 terrain_tiles = UnityEngine.Vector2.zero;

		List<terrain_class> temp_terrains = new List<terrain_class>();

		//find terrain with terraindata to measure
		int measured_index=-1;
		// The area covers only entries with a terrain and TerrainData; if none has both, nothing
		// below changes.
		terrain_area = GetTerrainsArea();

		for (int i=0; i<terrains.Count;i++)
		{
			if(terrains[i].terrain!=null&&terrains[i].terrain.terrainData!=null)
			{
				measured_index=i;
				break;
			}
		}

		if(measured_index!=-1)
		{
			terrain_tiles.x = UnityEngine.Mathf.Round(terrain_area.width/terrains[measured_index].terrain.terrainData.size.x);
			terrain_tiles.y = UnityEngine.Mathf.Round(terrain_area.height/terrains[measured_index].terrain.terrainData.size.z);

			//move in temp list
			for (int i=0; i<terrains.Count;i++)
			{
				// terrain_class is a reference type, so the tile fields set through pre_terrain
				// stay on the entry moved into temp_terrains.
				terrain_class pre_terrain = terrains[i];
				pre_terrain.tiles = terrain_tiles;
				temp_terrains.Add(terrains[i]);

				if(pre_terrain.terrain!=null&&pre_terrain.terrain.terrainData!=null)
				{
					pre_terrain.tile_x = UnityEngine.Mathf.Round((pre_terrain.terrain.transform.position.x-terrain_area.xMin)/pre_terrain.terrain.terrainData.size.x);
					pre_terrain.tile_z = UnityEngine.Mathf.Round((pre_terrain.terrain.transform.position.z-terrain_area.yMin)/pre_terrain.terrain.terrainData.size.z);
				}
			}

			//rebuild order of list
			terrains.Clear();

			for(int j = 0; j<terrain_tiles.y; j++)
			{
				for(int i = 0; i<terrain_tiles.x; i++)
				{
					for(int t = 0; t<temp_terrains.Count; t++)
					{
						if(i==temp_terrains[t].tile_x&&j==temp_terrains[t].tile_z)
						{
							terrains.Add(temp_terrains[t]);
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the world XZ bounds of the terrains that have TerrainData, with x,y as the minimum
	/// x,z corner and width,height as the extents; tiles at x=0 and x=1000 of size 1000 give x 0
	/// and width 2000. The ±1e11 starting values mean an input without TerrainData yields a
	/// rectangle at 1e11 with negative size.
	/// </summary>
	public virtual UnityEngine.Rect GetTerrainsArea(UnityEngine.Terrain[] terrainObjects) //return overall size of terrains
	{
		float x1,x2,z1,z2;
		x1 = 100000000000;
		x2 = -100000000000;
		z1 = 100000000000;
		z2 = -100000000000;

		UnityEngine.Vector3 terrain_size=new UnityEngine.Vector3();

		for (int i=0; i<terrainObjects.Length; i++)
		{
			if(terrainObjects[i].terrainData!=null)
			{
				terrain_size = terrainObjects[i].terrainData.size;

				if(terrainObjects[i].transform.position.x<=x1){x1= terrainObjects[i].transform.position.x;}
				if(terrainObjects[i].transform.position.z<=z1){z1= terrainObjects[i].transform.position.z;}

				if(terrainObjects[i].transform.position.x+terrain_size.x>=x2){x2= terrainObjects[i].transform.position.x+terrain_size.x;}
				if(terrainObjects[i].transform.position.z+terrain_size.z>=z2){z2= terrainObjects[i].transform.position.z+terrain_size.z;}
			}
		}

		return new UnityEngine.Rect(x1,z1,x2-x1,z2-z1);
	}

	/// <summary>
	/// Same bounds as the overload above but over the terrains list, skipping entries without a
	/// terrain or TerrainData.
	/// </summary>
	public virtual UnityEngine.Rect GetTerrainsArea() //return overall size of terrains
	{
		float x1,x2,z1,z2;
		x1 = 100000000000;
		x2 = -100000000000;
		z1 = 100000000000;
		z2 = -100000000000;

		UnityEngine.Vector3 terrain_size=new UnityEngine.Vector3();

		for (int i=0; i<terrains.Count; i++)
		{
			if(terrains[i].terrain!=null&&terrains[i].terrain.terrainData!=null)
			{
				terrain_size = terrains[i].terrain.terrainData.size;

				if(terrains[i].terrain.transform.position.x<=x1){x1= terrains[i].terrain.transform.position.x;}
				if(terrains[i].terrain.transform.position.z<=z1){z1= terrains[i].terrain.transform.position.z;}

				if(terrains[i].terrain.transform.position.x+terrain_size.x>=x2){x2= terrains[i].terrain.transform.position.x+terrain_size.x;}
				if(terrains[i].terrain.transform.position.z+terrain_size.z>=z2){z2= terrains[i].terrain.transform.position.z+terrain_size.z;}
			}
		}

		return new UnityEngine.Rect(x1,z1,x2-x1,z2-z1);
	}

	/// <summary>
	/// Rebuilds meshes from the MeshFilters under object_search, or in the whole scene when it is
	/// null. The list is cleared whenever any MeshFilter is found, even if none is on the layer,
	/// and collider stays null for objects without a MeshCollider.
	/// </summary>
	public virtual void set_auto_mesh() //search for meshes and add them to the mesh list
	{
		UnityEngine.MeshFilter[] meshObjects;

		if(object_search==null)
		{
			meshObjects = (UnityEngine.MeshFilter[])Object.FindObjectsOfType(typeof(UnityEngine.MeshFilter));
		}
		else
		{
			meshObjects = object_search.GetComponentsInChildren<UnityEngine.MeshFilter>();
		}

		if(meshObjects!=null&&meshObjects.Length>0)
		{
			meshes.Clear();

			for(int i = 0; i<meshObjects.Length; i++)
			{
				// A mesh is taken only when it is on the layer meshes_layer.
				if(meshObjects[i].gameObject.layer == meshes_layer)
				{
					meshes.Add(new mesh_class());
					meshes[meshes.Count-1].gameObject = meshObjects[i].gameObject;
					meshes[meshes.Count-1].transform = meshObjects[i].transform;

					meshes[meshes.Count-1].collider = (UnityEngine.MeshCollider) meshObjects[i].GetComponent(typeof(UnityEngine.MeshCollider));
					meshes[meshes.Count-1].meshFilter = (UnityEngine.MeshFilter) meshObjects[i].GetComponent(typeof(UnityEngine.MeshFilter));

					meshes[meshes.Count-1].mesh = meshes[meshes.Count-1].meshFilter.sharedMesh;
				}
			}
		}
	}

	/// <summary>
	/// Counts entries strictly smaller than list[number], giving its zero-based rank with ties
	/// sharing a rank; {5,2,5,1} with number 0 gives 2, and number must be a valid index.
	/// </summary>
	public virtual int get_rank_in_list(List<int> list,int number) //return rank of a specific int in a list
	{
		int rank = 0;

		for (int i=0; i<list.Count; i++)
		{
			if(list[number]>list[i])
			{
				rank =rank+1;
			}
		}

		return rank;
	}

	/// <summary>
	/// Returns false at the first entry lacking a terrain or TerrainData; an empty list returns
	/// true.
	/// </summary>
	public virtual bool check_terrains_assigned() //check if there is a terrain assigned
	{
		for (int i=0; i<terrains.Count; i++)
		{
			if(!terrains[i].terrain)
			{
				return false;
			}
			else if(!terrains[i].terrain.terrainData)
			{
				return false;
			}
		}
		return true;
	}

	public virtual bool find_mesh() //find mesh
	{
		// prelayer.count_terrain serves here as a cursor over meshes: true while it still indexes
		// an entry.
		if(prelayer.count_terrain<meshes.Count)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Moves prelayer.count_terrain from its current value to the first active terrain and prepares
	/// it, returning true with the cursor left on it; inactive entries are passed by incrementing
	/// the cursor, and false means the list is exhausted. The cursor is not advanced on success, so
	/// a repeat call without advancing it returns the same terrain.
	/// </summary>
	public virtual bool find_terrain(bool first) //find terrain
	{
		ulong length;
		length=0;

		//find terrain
		for(int i=prelayer.count_terrain; i<terrains.Count; i++)
		{
			if(terrains[i].active)
			{
				// tree_instances is shared and emptied per terrain, so load_tree appends only the
				// current terrain's trees.
				tree_instances.Clear();

				//add tree map
				for (int z=0; z<settings.treemap.Count; z++)
				{
					if(tree_output&&settings.treemap[z].load&&settings.treemap[z].map)
					{
						load_tree(z,i);
					}
				}

				//color map
				if(runtime||settings.direct_colormap)
				{
					// The public ColorGlobal field of rtp_script is read by reflection; a value
					// that is not a Texture2D becomes null through the as cast.
					if(color_output&&terrains[i].rtp_script)
					{
						Type type = terrains[i].rtp_script.GetType();

						FieldInfo colorGlobalField = type.GetField("ColorGlobal");

						terrains[i].ColorGlobal=(colorGlobalField.GetValue(terrains[i].rtp_script) as UnityEngine.Texture2D);
					}
				}

				if(object_output&&settings.parentObjectsTerrain)
				{
					// A fresh child named "Objects" is made under the terrain and kept in
					// objectParent.
					terrains[i].objectParent = new UnityEngine.GameObject();
					terrains[i].objectParent.transform.parent = terrains[i].terrain.transform;
					terrains[i].objectParent.name = "Objects";
				}

				//set length of arrays for output
				if(!first)
				{
					// Buffers are sized only when first is false; heights is rebuilt only when its
					// element count differs from resolution squared, e.g. 513 needs 263169
					// entries, so a same-size buffer is reused as is.
					if(heightmap_output)
					{
						length = (ulong)(terrains[i].heightmap_resolution*terrains[i].heightmap_resolution);

						if((long)length!=heights.Length){heights = (float[,])Array.CreateInstance(typeof(float),(int)terrains[i].heightmap_resolution,(int)terrains[i].heightmap_resolution);}
					}

					if(grass_output)
					{
						// grass_detail grows to the terrain's detail prototype count but never
						// shrinks, and each slot's map is allocated to detail_resolution squared
						// when missing or of another size; a map of the same size is kept with its
						// contents, since it is not cleared here.
						if(terrains[i].terrain.terrainData.detailPrototypes.Length>grass_detail.Length){grass_detail = new detail_class[terrains[i].terrain.terrainData.detailPrototypes.Length];}

						for (int j=0; j<grass_detail.Length; j++) //save detail loop
						{
							if(grass_detail[j] == null) {grass_detail[j] = new detail_class();}

							if(grass_detail[j].detail!=null)
							{
								if(terrains[i].detail_resolution*terrains[i].detail_resolution != grass_detail[j].detail.Length)
								{
									grass_detail[j].detail = (int[,])Array.CreateInstance(typeof(int),(int)terrains[i].detail_resolution,(int)terrains[i].detail_resolution);
								}
							}
							else
							{
								grass_detail[j].detail = (int[,])Array.CreateInstance(typeof(int),(int)terrains[i].detail_resolution,(int)terrains[i].detail_resolution);
							}
						}
					}
				}

				//add grass map
				for (int z=0; z<settings.grassmap.Count; z++)
				{
					// Grass maps merge only after the buffers above are sized, since load_grass
					// adds into grass_detail.
					if(grass_output&&settings.grassmap[z].load&&settings.grassmap[z].map)
					{
						load_grass(z,i);
					}
				}

				//assign prelayer textures
				if(prelayer.count_terrain>0)
				{
					// Image terrain mode is set only from the second list position on (cursor
					// above 0).
					set_image_terrain_mode(i);
				}


				return true;
			}

			// Inactive terrains advance the shared cursor so later calls start past them.
			prelayer.count_terrain++;
		}

		return false;
	}

	/// <summary>
	/// Reads the save_trees component of the tree map's object and, when it holds a saved set for
	/// terrain_index, re-adds each saved tree with probability equal to its prototype's density, so
	/// 0.25 keeps about a quarter. Sizes are multiplied by tree_param scale and the prototype is
	/// remapped through tree_param prototype.
	/// </summary>
	public virtual void load_tree(int treemap_index,int terrain_index)
	{
		tree_script = settings.treemap[treemap_index].map.GetComponent("save_trees") as save_trees;

		//only continue if tree exist
		if(tree_script.tree_save.Count-1>=terrain_index)
		{
			int length = tree_script.tree_save[terrain_index].treeInstances.Count;
			// TreeInstance is a struct, so each Add stores a copy and the single variable can be
			// refilled each pass.
			UnityEngine.TreeInstance instance = new UnityEngine.TreeInstance();
			int prototypeIndex = 0;
			UnityEngine.Vector3 terrain_size = terrains[terrain_index].terrain.terrainData.size;

			//build tree instance
			for(int s=0; s<length; s++)
			{
				prototypeIndex = tree_script.tree_save[terrain_index].treeInstances[s].prototypeIndex;

				if(UnityEngine.Random.Range(0,1f)<=settings.treemap[treemap_index].tree_param[prototypeIndex].density)
				{
					//position
					instance.position = tree_script.tree_save[terrain_index].treeInstances[s].position;
					// Height is resampled from the current terrain at the saved normalized x,z and
					// normalized by terrain height: 250 on a 500-high terrain gives 0.5.
					instance.position.y = terrains[terrain_index].terrain.terrainData.GetInterpolatedHeight(instance.position.x, instance.position.z)/terrain_size.y;
					instance.widthScale = tree_script.tree_save[terrain_index].treeInstances[s].widthScale*settings.treemap[treemap_index].tree_param[prototypeIndex].scale;
					instance.heightScale = tree_script.tree_save[terrain_index].treeInstances[s].heightScale*settings.treemap[treemap_index].tree_param[prototypeIndex].scale;
					instance.color = tree_script.tree_save[terrain_index].treeInstances[s].color;
					instance.lightmapColor = tree_script.tree_save[terrain_index].treeInstances[s].lightmapColor;
					instance.prototypeIndex = settings.treemap[treemap_index].tree_param[prototypeIndex].prototype;

					//add to list
					tree_instances.Add(instance);
				}
			}
		}
	}

	/// <summary>
	/// Adds the saved grass densities of terrain_index into the grass_detail map of each mapped
	/// prototype, scaled by grass_param density. The output map is walked as a flat index s with x
	/// = s mod local resolution and y = s / local resolution, and each cell samples the saved flat
	/// array at the matching lower saved cell. Saved prototypes beyond the terrain's detail
	/// prototype count are skipped.
	/// </summary>
	public virtual void load_grass(int grassmap_index,int terrain_index)
	{
		grass_script = settings.grassmap[grassmap_index].map.GetComponent("save_grass") as save_grass;

		//only continue if grass exist
		if(grass_script.grass_save.Count-1>=terrain_index)
		{
			int terrainResolution;
			int localResolution;
			int detailPrototypes;
			int saved_index;

			detailPrototypes = grass_script.grass_save[terrain_index].details.Count;
			terrainResolution = grass_script.grass_save[terrain_index].resolution;

			// Saved cells per output cell on each axis. For example, a saved resolution of 1024
			// against an output of 512 gives 2, meaning cell (x, y) reads saved cell (2x, 2y).
			float proportion = (terrainResolution/terrains[terrain_index].detail_resolution);//resolution of save map/current detail map (output)

			int detail_length=0;

			for (int i=0; i<detailPrototypes; i++)
			{
				if(i>(terrains[terrain_index].terrain.terrainData.detailPrototypes.Length-1))
				{
					break;
				}

				// The loop length is that of the target prototype's buffer, which find_terrain
				// sizes to detail_resolution squared when first is false.
				detail_length = grass_detail[settings.grassmap[grassmap_index].grass_param[i].prototype].detail.Length; //x*y detail length

				localResolution = (int)terrains[terrain_index].detail_resolution;

				for (int s=0; s<detail_length; s++)
				{
						// With local resolution 512, saved resolution 1024 and proportion 2,
						// s=1025 is x=1, y=2 and reads saved index 2 + 4*1024 = 4098.
						saved_index = (int)((s%localResolution)*proportion)+(int)((s/localResolution)*proportion)*terrainResolution;

						// The sum is truncated to int, so a scaled value under 1 adds nothing:
						// saved 3 at density 0.3 gives 0.9, which drops.
						grass_detail[settings.grassmap[grassmap_index].grass_param[i].prototype].detail[s-(s/localResolution)*localResolution,(s/localResolution)] =
						(int)(grass_detail[settings.grassmap[grassmap_index].grass_param[i].prototype].detail[s-(s/localResolution)*localResolution,(s/localResolution)] +
							 grass_script.grass_save[terrain_index].details[i].detail[saved_index]*settings.grassmap[grassmap_index].grass_param[i].density);
				}
			}
		}
	}

	public virtual void assign_rtp(bool active,bool open_link) //assign or clear the rtp script of all terrains
	{
		// Entries without a terrain are skipped; with active false the rtp_script link is cleared,
		// otherwise it is assigned again.
		for (int i=0; i<terrains.Count; i++)
		{
			if(terrains[i].terrain)
			{
				if(active)
				{
					assign_rtp_single(terrains[i]);
				}
				else
				{
					terrains[i].rtp_script = null;
				}
			}
		}
	}

	public virtual void assign_rtp_single(terrain_class terrain1)
	{
	}

	//sets a terrains position to center
	public virtual void center_terrain_position(terrain_class preterrain1)
	{
		// Places the terrain with its centre at the origin, e.g. size 2000 x 1000 gives (-1000, 0,
		// -500); entries without a terrain or data stay where they are.
		if(preterrain1.terrain&&preterrain1.terrain.terrainData)
		{
			preterrain1.terrain.transform.position = new UnityEngine.Vector3(-(preterrain1.terrain.terrainData.size.x)/2,0,-(preterrain1.terrain.terrainData.size.z)/2);
		}
	}

	//tests if it's possible to fit the terrain tiles into a square
	public virtual bool check_terrains_square()
	{
		// True when the count is a perfect square: 9 gives root 3 and passes, 8 gives 2.83 rounded
		// to 3 and fails, and 0 counts as square.
		float terrain_count = terrains.Count;
		float rounded_root = UnityEngine.Mathf.Round(UnityEngine.Mathf.Sqrt(terrain_count));

		if(rounded_root==UnityEngine.Mathf.Sqrt(terrain_count))
		{
			return true;
		}

		return false;
	}

	//replaces the terrain tiles
	public virtual int FitTerrainTiles (terrain_class preterrain1,bool refit)
	{
		// Places every tile on a grid centred on the origin from preterrain1's size and tile
		// counts: the offset is minus half the grid, and tile (x,z) goes to offset + (x*size.x, 0,
		// z*size.z). For 2 x 2 tiles of 1000 the x positions are -1000 and 0; list order does not
		// matter because stored tile values decide the place. The result is always 1.
		UnityEngine.Vector3 terrain_size = preterrain1.size;
		UnityEngine.Vector2 tiles = preterrain1.tiles;

		UnityEngine.Vector3 offset = new UnityEngine.Vector3(-(terrain_size.x*tiles.x/2.0f),0,-(terrain_size.z*tiles.y/2.0f)); //used for the terrain size
		UnityEngine.Vector3 position = new UnityEngine.Vector3();

		set_all_terrain_settings(preterrain1,"(siz)");

		if(refit)
		{
			//setting position
			for(int i=0; i<terrains.Count; i++)
			{
				position = offset + new UnityEngine.Vector3(terrains[i].tile_x*terrain_size.x,0,terrains[i].tile_z*terrain_size.z);

				// Every entry gets the same colour, including entries without a terrain, which are
				// not moved.
				terrains[i].color_terrain = new UnityEngine.Color(0.5f,1,0.5f);

				if(terrains[i].terrain!=null)
				terrains[i].terrain.transform.position = position;
			}
		}

		// The total width in world units, e.g. 2 tiles of 1000 give 2000.
		tile_resolution = (int)(tiles.x*terrain_size.x);

		// Neighbor links are refreshed after the moves, first through entry 0's SetAllNeighbors
		// over the list, then by rebuilding the TerrainNeighbors components (mode 1).
		terrains[0].SetAllNeighbors(terrains);
		set_neighbor2(1);

		return 1;
	}

	//replaces the terrain tiles
	public virtual int fit_terrain_tiles(terrain_class preterrain1,bool refit)
	{
		// Lays the list out as a square grid by list order, not by stored tile values. Returns 1
		// on success, -2 when an entry lacks a terrain or data, and -3 when the count is not a
		// perfect square, after reset_terrains_tiles; a single entry is only centred.
		if(terrains.Count<2)
		{
			center_terrain_position(terrains[0]);
			return 1;
		}

		if(!check_terrains_assigned())
		{
			return -2;
		}

		UnityEngine.Vector3 terrain_size = preterrain1.size;

		float terrain_count = terrains.Count;
		float line_count = UnityEngine.Mathf.Round(UnityEngine.Mathf.Sqrt(terrain_count));

		if(line_count!=UnityEngine.Mathf.Sqrt(terrain_count))
		{
			reset_terrains_tiles(this);
			return -3;
		}

		set_all_terrain_settings(preterrain1,"(siz)");

		//setting position
		for(float z=0; z<line_count; z++)
		{
			for(float i=0; i<line_count; i++)
			{
				// Column z becomes tile_x, and row i is flipped into
				// tile_z = line_count-i-1.
				float list_index = z*line_count+i;

				if(list_index<terrains.Count)
				{
					UnityEngine.Vector3 position = new UnityEngine.Vector3();
					UnityEngine.Vector3 tile_offset = new UnityEngine.Vector3();

					// For a 2 x 2 grid, i=0 and 1 give z offsets 0 and -1, and z=0 and 1 give x
					// offsets -1 and 0, so the tiles span one tile width each side of the origin.
					if(line_count==2)
					{
						tile_offset.z = (line_count-i-2);
						position.z = tile_offset.z*terrain_size.z;
						tile_offset.x = (-line_count+z+1);
						position.x = tile_offset.x*terrain_size.x;
						position.y = 0;
					}
					else
					{
						// For larger grids the offsets are (n-2i-2)/2 and (-n+2z)/2; for n=3,
						// i=0,1,2 gives z offsets 0.5, -0.5, -1.5 and z=0,1,2 gives x offsets
						// -1.5, -0.5, 0.5.
						tile_offset.z = ((line_count-i*2-2)/2);
						position.z = tile_offset.z*terrain_size.z;
						tile_offset.x = ((-line_count+z*2)/2);
						position.x = tile_offset.x*terrain_size.x;
						position.y = 0;
					}

					// Without refit only the tile fields change and the terrains stay where they
					// are.
					if(refit)
					{
						terrains[(int)list_index].terrain.transform.position = position;
					}

					terrains[(int)list_index].tile_x = z;
					terrains[(int)list_index].tile_z = line_count-i-1;

					terrains[(int)list_index].tiles.x = line_count;
					terrains[(int)list_index].tiles.y = line_count;

					terrains[(int)list_index].color_terrain = new UnityEngine.Color(0.5f,1,0.5f);
				}
			}
		}

		// 3 tiles per side of size 1000 give 3000.
		tile_resolution = (int)(line_count*terrain_size.x);

		terrains[0].SetAllNeighbors(terrains);
		set_neighbor2(1);

		return 1;
	}

	//sets or removes the neighbor script of each terrain tile
	public virtual void set_neighbor2(int mode)
	{
		// Mode 1 adds a TerrainNeighbors component where missing, clears its four links and fills
		// each from the adjacent tile: left is x-1, right x+1, top z+1, bottom z-1. Mode -1
		// removes the component, and any other mode does nothing.
		int check=0;

		for(int i=0; i<terrains.Count; i++)
		{
			if(terrains[i].terrain)
			{
				TerrainNeighbors TerrainNeighbors = (TerrainNeighbors)terrains[i].terrain.GetComponent(typeof(TerrainNeighbors));

				if(mode==1)
				{
					if(!TerrainNeighbors)
					{
						TerrainNeighbors = (TerrainNeighbors)terrains[i].terrain.gameObject.AddComponent(typeof(TerrainNeighbors));
					}

					TerrainNeighbors.left =null;
					TerrainNeighbors.top =null;
					TerrainNeighbors.right =null;
					TerrainNeighbors.bottom =null;

					check = (int)terrains[i].tile_x-1;
					if(check!=-1)
					{
						// search_tile gives -1 for a coordinate outside the grid or with no entry,
						// which leaves that side null.
						check = search_tile((int)terrains[i].tile_x-1,(int)terrains[i].tile_z);
						if(check!=-1)
						{
							TerrainNeighbors.left=terrains[check].terrain;
						}
					}

					check = (int)terrains[i].tile_z+1;
					if(check!=-1)
					{
						check = search_tile((int)terrains[i].tile_x,(int)terrains[i].tile_z+1);
						if(check!=-1)
						{
							TerrainNeighbors.top=terrains[check].terrain;
						}
					}

					check = (int)terrains[i].tile_x+1;
					if(check!=-1)
					{
						check = search_tile((int)terrains[i].tile_x+1,(int)terrains[i].tile_z);
						if(check!=-1)
						{
							TerrainNeighbors.right=terrains[check].terrain;
						}
					}

					check = (int)terrains[i].tile_z-1;
					if(check!=-1)
					{
						check = search_tile((int)terrains[i].tile_x,(int)terrains[i].tile_z-1);
						if(check!=-1)
						{
							TerrainNeighbors.bottom=terrains[check].terrain;
						}
					}
				}

				if((mode==-1)&&TerrainNeighbors)
				{
					// DestroyImmediate removes the component at once rather than at the end of the
					// frame.
					DestroyImmediate(TerrainNeighbors);
				}
			}
		}
	}

	//add detail script
	public virtual void set_detail_script(int mode)
	{
		// Mode 1 adds a TerrainDetail component where missing, and mode -1 removes it at once;
		// entries without a terrain are skipped.
		for(int i=0; i<terrains.Count; i++)
		{
			if(terrains[i].terrain)
			{
				TerrainDetail TerrainDetail = (TerrainDetail)terrains[i].terrain.GetComponent(typeof(TerrainDetail));

				if((mode==1)&&!TerrainDetail)
				{
					TerrainDetail = (TerrainDetail)terrains[i].terrain.gameObject.AddComponent(typeof(TerrainDetail));
				}

				if((mode==-1)&&TerrainDetail)
				{
					DestroyImmediate(TerrainDetail);
				}
			}
		}
	}

	//returns the neighbor tile search
	public virtual int search_tile(int tile_x,int tile_z)
	{
		// The bounds come from terrains[0].tiles, so entries are taken to share entry 0's grid
		// size: with 3 x 2 tiles, (3,0) and (0,2) are rejected at once. Inside the bounds the
		// first entry with matching tile_x and tile_z wins, and -1 means none.
		if(tile_x>(terrains[0].tiles.x-1) || tile_x<0) {return -1;}

		if(tile_z>(terrains[0].tiles.y-1) || tile_z<0) {return -1;}

		for(int i=0;i<terrains.Count;i++)
		{
			if(terrains[i].tile_x == tile_x && terrains[i].tile_z ==tile_z)
			{
				return i;
			}
		}

		return -1;
	}

	//assignes the current tree settings to all trees
	public virtual void set_all_trees_settings_terrain(terrain_class preterrain1,int tree_number)
	{
		// Copies the bendFactor of prototype tree_number to every tree prototype of the same
		// terrain.
		for(int i=0; i<preterrain1.treePrototypes.Count; i++)
		{
			preterrain1.treePrototypes[i].bendFactor = preterrain1.treePrototypes[tree_number].bendFactor;
		}

		// Each call adds (0.5,1,0.5,0.5) only while red is under 1.5: red 0.5 becomes 1.0, then
		// 1.5, after which it stays.
		if(preterrain1.color_terrain[0]<1.5)
		{
			preterrain1.color_terrain=preterrain1.color_terrain+new UnityEngine.Color(0.5f,1,0.5f,0.5f);
		}
	}

	//assignes the current tree settings to all other terrains
	public virtual void set_all_trees_settings_terrains(terrain_class preterrain1,int tree_number)
	{
		// Copies prototype tree_number's bendFactor from preterrain1 to the matching slot of every
		// terrain, skipping slots a terrain lacks, then runs check_synchronous_terrain_trees and
		// the same colour step per terrain.
		for(int t=0; t<terrains.Count; t++)
		{
			for(int i=0; i<preterrain1.treePrototypes.Count; i++)
			{
				if((terrains[t].treePrototypes.Count-1)>=i)
					terrains[t].treePrototypes[i].bendFactor = preterrain1.treePrototypes[tree_number].bendFactor;
			}

			check_synchronous_terrain_trees(terrains[t]);

			if(terrains[t].color_terrain[0]<1.5)
			{
				terrains[t].color_terrain=terrains[t].color_terrain+new UnityEngine.Color(0.5f,1,0.5f,0.5f);
			}
		}
	}

	public virtual void set_all_terrain_splat_textures(terrain_class preterrain1,bool copy,bool flash)
	{
		// For each entry with a terrain, applies splat textures from preterrain1 (copy) or from
		// the entry's own settings, then reads them back with get_terrain_splat_textures; with
		// flash, color_terrain is reset to (0.5,1,0.5) while its red is under 1.5.
		for(int i=0; i<terrains.Count; i++)
		{
			if(terrains[i].terrain)
			{
				if(copy)
				{
					set_terrain_splat_textures(preterrain1,terrains[i]);
				}
				else
				{
					set_terrain_splat_textures(terrains[i],terrains[i]);
				}

				get_terrain_splat_textures(terrains[i]);
				if(flash&&terrains[i].color_terrain[0]<1.5)
				{
					terrains[i].color_terrain = new UnityEngine.Color(0.5f,1,0.5f);
				}
			}
		}
	}
}

/*
 * Keeps the splat, tree and detail prototype lists stored on each terrain_class in step with the
 * prototype arrays of the Unity TerrainData they belong to. The set_ methods build new
 * SplatPrototype, TreePrototype or DetailPrototype arrays from the stored lists or from settings
 * and assign them to TerrainData. The get_ methods read TerrainData back into the stored lists,
 * growing or trimming them to match. When a terrain has rtp_script, splat, bump and height
 * textures are also read from or written to the splats, Bumps and Heights arrays of that script's
 * globalSettingsHolder object through reflection. The check_synchronous_ methods compare both
 * sides after a change and store the result in flags such as splat_synchronous and
 * tree_synchronous, while the colormap switch reserves splat slot 0 and shifts the splat indices
 * held by splat layers to match.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public partial class terraincomposer_save : MonoBehaviour {
	// texture settings
	public virtual void  set_all_terrain_color_textures(bool flash ){
		// Each terrain in terrains gets the shared color prototypes from settings before its color
		// is looked at.
		for ( int t = 0; t < terrains.Count; t++){
			set_terrain_color_textures (terrains[t]);
			
			// With flash set, a terrain whose color_terrain red value is below 1.5 is recolored to
			// (0.5, 1, 0.5), the same color set_all_terrain_trees gives.
			if(flash){
				if(terrains[t].color_terrain[0] < 1.5f){
					terrains[t].color_terrain = new Color(0.5f,1,0.5f);
				}
			}
		}
	}
	/// <summary>
	/// Replaces the terrain's splat layers with one entry per settings.color_splatPrototypes
	/// element, so the terrain ends up with exactly that many layers. Does nothing when preterrain1
	/// has no Unity terrain assigned.
	/// </summary>
	public virtual void  set_terrain_color_textures( terrain_class preterrain1 ){
		if(preterrain1.terrain){
			object instance = null;
			FieldInfo splat_info = null;
			FieldInfo bumps_info = null;
			FieldInfo heights_info = null;
			Texture2D[] splat_textures = null;
			Texture2D[] bump_textures = null;
			Texture2D[] height_textures = null;
			// The reflected arrays are sized by preterrain1.splatPrototypes.Count, while the loop
			// below indexes them by the settings entries.
			if( preterrain1.rtp_script){
				Type script_type = preterrain1.rtp_script.GetType();
				// The rtp branches in this file look fields up by name, so the script must have a
				// globalSettingsHolder field whose object has splats, Bumps and Heights fields.
				FieldInfo field_info = script_type.GetField("globalSettingsHolder");
				instance = field_info.GetValue(preterrain1.rtp_script);
				Type holder_type = instance.GetType();
				splat_info = holder_type.GetField("splats");
				bumps_info = holder_type.GetField("Bumps");
				heights_info = holder_type.GetField("Heights");
				splat_textures = new Texture2D[preterrain1.splatPrototypes.Count];
				bump_textures = new Texture2D[preterrain1.splatPrototypes.Count];
				height_textures = new Texture2D[preterrain1.splatPrototypes.Count];
			}
			List<SplatPrototype> splatPrototypes = new List<SplatPrototype>();
			for(int t = 0; t < settings.color_splatPrototypes.Length; t++){
				// An entry is added for every settings element, even one without a texture, so
				// list index t always equals the settings index. Such an entry keeps the default
				// SplatPrototype values.
				splatPrototypes.Add (new SplatPrototype() );
				if(preterrain1.rtp_script && settings.color_splatPrototypes[t].texture){
					splat_textures[t] = settings.color_splatPrototypes[t].texture;
					// In the script arrays a color layer carries only its diffuse texture, and its
					// bump and height slots are cleared.
					bump_textures[t] = null;
					height_textures[t] = null;
				}
				if(settings.color_splatPrototypes[t].texture){
					splatPrototypes[t].texture = settings.color_splatPrototypes[t].texture;
					splatPrototypes[t].tileSize = settings.color_splatPrototypes[t].tileSize;
					splatPrototypes[t].tileOffset = settings.color_splatPrototypes[t].tileOffset;
				}
			}
			// Assigning the whole array is what pushes the layers to Unity. The reflected arrays
			// are written afterwards with SetValue, which replaces the holder's arrays with the
			// new ones.
			preterrain1.terrain.terrainData.splatPrototypes = splatPrototypes.ToArray();
			
			if(preterrain1.rtp_script){
				splat_info.SetValue (instance,splat_textures);
				bumps_info.SetValue (instance,bump_textures);
				heights_info.SetValue (instance,height_textures);
			}
		}
	}
	/// <summary>
	/// Writes preterrain1's stored splat list to preterrain2's TerrainData and, with rtp_script, to
	/// preterrain1's script arrays. As a side effect, entries without a texture are deleted from
	/// preterrain1's stored list. set_colormap passes the same terrain for both arguments.
	/// </summary>
	public virtual void  set_terrain_splat_textures( terrain_class preterrain1, terrain_class preterrain2 ){
		if(preterrain1.terrain){
			object instance = null;
			FieldInfo splat_info = null;
			FieldInfo bumps_info = null;
			FieldInfo heights_info = null;
			Texture2D[] splat_textures = null;
			Texture2D[] bump_textures = null;
			Texture2D[] height_textures = null;
			if( preterrain1.rtp_script){
				Type script_type = preterrain1.rtp_script.GetType();
				FieldInfo field_info = script_type.GetField("globalSettingsHolder");
				instance = field_info.GetValue(preterrain1.rtp_script);
				Type holder_type = instance.GetType();
				splat_info = holder_type.GetField("splats");
				bumps_info = holder_type.GetField("Bumps");
				heights_info = holder_type.GetField("Heights");
				splat_textures = new Texture2D[preterrain1.splatPrototypes.Count];
				bump_textures = new Texture2D[preterrain1.splatPrototypes.Count];
				height_textures = new Texture2D[preterrain1.splatPrototypes.Count];
			}
			List<SplatPrototype> splatPrototypes = new List<SplatPrototype>();
			for(int t = 0; t < preterrain1.splatPrototypes.Count; t++){
				if(preterrain1.splatPrototypes[t].texture){
					splatPrototypes.Add (new SplatPrototype() );
					// With colormap on, slot 0 is taken from preterrain2's stored list, so the
					// target keeps its own colormap layer while the other layers come from
					// preterrain1.
					if(settings.colormap && t == 0){
						splatPrototypes[t].texture = preterrain2.splatPrototypes[t].texture;
						splatPrototypes[t].normalMap = preterrain2.splatPrototypes[t].normalMap;
						splatPrototypes[t].tileSize = preterrain2.splatPrototypes[t].tileSize;
						splatPrototypes[t].tileOffset = preterrain2.splatPrototypes[t].tileOffset;
					}else{
						splatPrototypes[t].texture = preterrain1.splatPrototypes[t].texture;
						splatPrototypes[t].normalMap = preterrain1.splatPrototypes[t].normalMap;
						splatPrototypes[t].tileSize = preterrain1.splatPrototypes[t].tileSize;
						splatPrototypes[t].tileOffset = preterrain1.splatPrototypes[t].tileOffset;
					}
				}else{
					// Removing the textureless entry and stepping t back makes the next pass look
					// at the entry that moved into this index. No SplatPrototype was added for it,
					// so the output list stays aligned with the stored list. Example: for [A,
					// none, B], t=0 adds A, t=1 removes none and sets t to 0, then t=1 reads B,
					// giving [A, B].
					preterrain1.splatPrototypes.RemoveAt(t);
					t = t - 1;
				}
				// After a removal at index 0, t is -1 and the guard skips the write. After a
				// removal at a later index, t points at the previous entry, which is written again
				// with the same textures.
				if(preterrain1.rtp_script && t >= 0){
					splat_textures[t] = preterrain1.splatPrototypes[t].texture;
					bump_textures[t] = preterrain1.splatPrototypes[t].normal_texture;
					height_textures[t] = preterrain1.splatPrototypes[t].height_texture;
				}
			}
			// The output goes to preterrain2's TerrainData, while the script arrays written below
			// belong to preterrain1.
			preterrain2.terrain.terrainData.splatPrototypes = splatPrototypes.ToArray();
			
			if(preterrain1.rtp_script){
				splat_info.SetValue (instance,splat_textures);
				bumps_info.SetValue (instance,bump_textures);
				heights_info.SetValue (instance,height_textures);
			}
			
			//set colormap source
			if(preterrain1 == masterTerrain){
				loop_prelayer ("(ssc)",0,true);
			}
		}
	}
	/// <summary>
	/// Switches splat slot 0 between colormap use and normal use on every terrain, then renumbers
	/// the splat indices in the layers through loop_colormap. When active is true and
	/// all_parameters is false, no slot is added and the colormap texture is not copied; only the
	/// tile size and offset of slot 0 are refreshed.
	/// </summary>
	public virtual void  set_colormap( bool active,bool all_parameters ){
		if(active){
			float terrain_size = 0;
			// make first splat colormap
			for (int i=0; i<terrains.Count; i++) {
				if(all_parameters){
					terrains[i].add_splatprototype(0);
				}
				if(terrains[i].terrain){
					// The terrain width comes from TerrainData when a Unity terrain is assigned,
					// otherwise from the stored size.
					terrain_size = terrains[i].terrain.terrainData.size.x;
				}else{
					terrain_size = terrains[i].size.x;
				}
				if(terrains[i].splatPrototypes.Count > 0){
					if(all_parameters){
						terrains[i].splatPrototypes[0].texture = terrains[i].colormap.texture;
					}
					// setting tilesizes
					terrains[i].colormap.tileSize = new Vector2(terrain_size,terrain_size); 
					terrains[i].splatPrototypes[0].tileSize = terrains[i].colormap.tileSize;
					terrains[i].splatPrototypes[0].tileOffset = terrains[i].colormap.tileOffset;
					// Only a slot 0 with a texture is pushed, because set_terrain_splat_textures
					// would otherwise drop that textureless entry from the stored list.
					if(terrains[i].splatPrototypes[0].texture){
						set_terrain_splat_textures(terrains[i],terrains[i]);
					}
				}
			}
		}else{
			// save colormap texture
			for (int i=0; i<terrains.Count; i++) {
				if(terrains[i].splatPrototypes.Count > 0){
					// The slot 0 texture is saved into colormap.texture before the slot is erased,
					// so a later switch on with all_parameters can put it back into slot 0.
					terrains[i].colormap.texture = terrains[i].splatPrototypes[0].texture;
					
					// delete first splat
					terrains[i].erase_splatprototype(0);
					
					//apply to terrain
					set_terrain_splat_textures(terrains[i],terrains[i]);
				}
			}
		}
		// The layer renumbering runs in both directions, even when no terrain had any splat
		// prototype.
		loop_colormap (active);
	}
	/// <summary>
	/// Shifts every splat index of splat-output layers by one to follow the colormap slot: up when
	/// active, down when not. Switching on turns index 0 into 1 and marks it active. Switching off
	/// leaves index 0 at 0 and marks it inactive, so no index goes below 0. Example: on turns [0,
	/// 2] into [1, 3]; off turns [1, 3] into [0, 2], and a lone 0 stays 0 but inactive. Calling it
	/// twice with the same flag shifts twice.
	/// </summary>
	public virtual void  loop_colormap(bool active){
		// always add/remove 1 to splat function of layer
		for (int o=0; o<prelayers.Count; o++) {
			for (int f=0; f<prelayers[o].layer.Count; f++) {
				if(prelayers[o].layer[f].output == layer_output_enum.splat){
					for (int fx=0; fx<prelayers[o].layer[f].splat_output.splat.Count; fx++) {
						if(prelayers[o].layer[f].splat_output.splat[fx] == 0){
							if(!active){
								prelayers[o].layer[f].splat_output.splat_value.active[fx] = false;
							}else{
								prelayers[o].layer[f].splat_output.splat[fx]++;
								prelayers[o].layer[f].splat_output.splat_value.active[fx] = true;
							}
						}else{
							if(!active){
								prelayers[o].layer[f].splat_output.splat[fx]--;
							}else{
								prelayers[o].layer[f].splat_output.splat[fx]++;
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Reads every terrain's layers back and then refreshes its splat flag. The check runs after
	/// the read, so it compares the fresh list.
	/// </summary>
	public virtual void  get_all_terrain_splat_textures(){
		for (int t=0;t<terrains.Count;t++){
			get_terrain_splat_textures(terrains[t]);
			check_synchronous_terrain_textures(terrains[t]);
		}
	}
	/// <summary>
	/// Copies the terrain's current layers into preterrain1.splatPrototypes, adding one entry
	/// whenever index t is past the end of the list. Tile size and offset always come from
	/// TerrainData. Textures come from TerrainData without rtp_script, or from the script's splats,
	/// Bumps and Heights arrays with it; those arrays need at least as many entries as the terrain
	/// has layers.
	/// </summary>
	public virtual void  get_terrain_splat_textures( terrain_class preterrain1 ){
		if(preterrain1.terrain){
			Texture2D[] splat_textures = null;
			Texture2D[] normal_textures = null;
			Texture2D[] height_textures = null;
			if( preterrain1.rtp_script){
				Type script_type = preterrain1.rtp_script.GetType();
				FieldInfo field_info = script_type.GetField("globalSettingsHolder");
				object instance = field_info.GetValue(preterrain1.rtp_script);
				Type holder_type = instance.GetType();
				FieldInfo field_info2 = holder_type.GetField("splats");
				splat_textures = field_info2.GetValue(instance) as Texture2D[];
				field_info2 = holder_type.GetField("Bumps");
				normal_textures = field_info2.GetValue(instance) as Texture2D[];
				field_info2 = holder_type.GetField("Heights");
				height_textures = field_info2.GetValue(instance) as Texture2D[];
			}
			
			for(int t = 0; t < preterrain1.terrain.terrainData.splatPrototypes.Length; t++){
				if(preterrain1.splatPrototypes.Count-1<t){
					preterrain1.splatPrototypes.Add (new splatPrototype_class() );
				}
				preterrain1.splatPrototypes[t].tileSize = preterrain1.terrain.terrainData.splatPrototypes[t].tileSize;
				preterrain1.splatPrototypes[t].tileOffset = preterrain1.terrain.terrainData.splatPrototypes[t].tileOffset;
				if(!preterrain1.rtp_script){
					preterrain1.splatPrototypes[t].texture = preterrain1.terrain.terrainData.splatPrototypes[t].texture;
					preterrain1.splatPrototypes[t].normalMap = preterrain1.terrain.terrainData.splatPrototypes[t].normalMap;
				}else{
					preterrain1.splatPrototypes[t].texture = splat_textures[t];
					preterrain1.splatPrototypes[t].normal_texture = normal_textures[t];
					preterrain1.splatPrototypes[t].height_texture = height_textures[t];
				}
			}
			// Stored entries beyond the terrain's layer count are removed from the end. For 5
			// stored entries and 3 terrain layers the difference is 2, so the last two go; a zero
			// or negative difference removes nothing.
			int splats_difference = preterrain1.splatPrototypes.Count - preterrain1.terrain.terrainData.splatPrototypes.Length;
			for(int t = 0; t < splats_difference; t++){
				preterrain1.splatPrototypes.RemoveAt (preterrain1.splatPrototypes.Count-1 );
			}
		}
	}
	public virtual void  check_synchronous_terrains_textures(){
		for (int t=0;t<terrains.Count;t++){
			check_synchronous_terrain_textures(terrains[t]);
		}
	}
	/// <summary>
	/// Forwards only to the splat check; the tree, size and resolution checks are separate calls.
	/// </summary>
	public virtual void  check_synchronous_terrain_textures( terrain_class preterrain1 ){
		check_synchronous_terrain_splat_textures(preterrain1);
	}
	public virtual void  check_synchronous_terrains_splat_textures(){
		for (int t=0;t<terrains.Count;t++){
			check_synchronous_terrain_splat_textures(terrains[t]);
		}
	}
	/// <summary>
	/// Sets splat_synchronous to false on a count difference or at the first layer that differs,
	/// and to true otherwise. Without rtp_script it compares texture, normalMap and tileOffset with
	/// TerrainData; tileSize is not compared. With rtp_script it compares texture, normal_texture
	/// and height_texture with the script arrays. A terrain without a Unity terrain or TerrainData
	/// leaves the flag unchanged.
	/// </summary>
	public virtual void  check_synchronous_terrain_splat_textures( terrain_class preterrain1 ){
		if(preterrain1.terrain && preterrain1.terrain.terrainData){
			Texture2D[] splat_textures = null;
			Texture2D[] normal_textures = null;
			Texture2D[] height_textures = null;
			if( preterrain1.rtp_script){
				Type script_type = preterrain1.rtp_script.GetType();
				FieldInfo field_info = script_type.GetField("globalSettingsHolder");
				object instance = field_info.GetValue(preterrain1.rtp_script);
				Type holder_type = instance.GetType();
				FieldInfo field_info2 = holder_type.GetField("splats");
				splat_textures = field_info2.GetValue(instance) as Texture2D[];
				field_info2 = holder_type.GetField("Bumps");
				normal_textures = field_info2.GetValue(instance) as Texture2D[];
				field_info2 = holder_type.GetField("Heights");
				height_textures = field_info2.GetValue(instance) as Texture2D[];
			}
			
			bool synchronous = true;
			// When the counts differ, no layer is compared, so the per-index loop below never
			// reads past either array.
			if(preterrain1.splatPrototypes.Count != preterrain1.terrain.terrainData.splatPrototypes.Length){
				synchronous = false;
			}else{
				for(int t = 0; t < preterrain1.splatPrototypes.Count; t++){
					if(!preterrain1.rtp_script){
						if(preterrain1.splatPrototypes[t].texture != preterrain1.terrain.terrainData.splatPrototypes[t].texture){
							synchronous = false;
							break;
						}
						if(preterrain1.splatPrototypes[t].normalMap != preterrain1.terrain.terrainData.splatPrototypes[t].normalMap){
							synchronous = false;
							break;
						}
						if(preterrain1.splatPrototypes[t].tileOffset != preterrain1.terrain.terrainData.splatPrototypes[t].tileOffset){
							synchronous = false;
							break;
						}
					}else{
						if(preterrain1.splatPrototypes[t].texture != splat_textures[t]){
							synchronous = false;
							break;
						}
						if(preterrain1.splatPrototypes[t].normal_texture != normal_textures[t]){
							synchronous = false;
							break;
						}
						if(preterrain1.splatPrototypes[t].height_texture != height_textures[t]){
							synchronous = false;
							break;
						}
					}
				}
			}
			preterrain1.splat_synchronous = synchronous;
		}
	}
	public virtual void  check_synchronous_terrains_color_textures(){
		for (int t=0;t<terrains.Count;t++){
			check_synchronous_terrain_color_textures(terrains[t]);
		}
	}
	/// <summary>
	/// Compares settings.color_splatPrototypes instead of the stored list and writes the same
	/// splat_synchronous flag as the splat check, so whichever check ran last sets the flag.
	/// Without rtp_script it compares texture and tileOffset. With rtp_script it compares only the
	/// diffuse texture, because set_terrain_color_textures clears the bump and height slots.
	/// </summary>
	public virtual void  check_synchronous_terrain_color_textures( terrain_class preterrain1 ){
		if(preterrain1.terrain && preterrain1.terrain.terrainData){
			Texture2D[] splat_textures = null;
			Texture2D[] normal_textures = null;
			Texture2D[] height_textures = null;
			if( preterrain1.rtp_script){
				Type script_type = preterrain1.rtp_script.GetType();
				FieldInfo field_info = script_type.GetField("globalSettingsHolder");
				object instance = field_info.GetValue(preterrain1.rtp_script);
				Type holder_type = instance.GetType();
				FieldInfo field_info2 = holder_type.GetField("splats");
				splat_textures = field_info2.GetValue(instance) as Texture2D[];
				field_info2 = holder_type.GetField("Bumps");
				normal_textures = field_info2.GetValue(instance) as Texture2D[];
				field_info2 = holder_type.GetField("Heights");
				height_textures = field_info2.GetValue(instance) as Texture2D[];
			}
			
			bool synchronous = true;
			if(settings.color_splatPrototypes.Length != preterrain1.terrain.terrainData.splatPrototypes.Length){
				synchronous = false;
			}else{
				for(int t = 0; t < settings.color_splatPrototypes.Length; t++){
					if(!preterrain1.rtp_script){
						if(settings.color_splatPrototypes[t].texture != preterrain1.terrain.terrainData.splatPrototypes[t].texture){
							synchronous = false;
							break;
						}
						if(settings.color_splatPrototypes[t].tileOffset != preterrain1.terrain.terrainData.splatPrototypes[t].tileOffset){
							synchronous = false;
							break;
						}
					}else{
						if(settings.color_splatPrototypes[t].texture != splat_textures[t]){
							synchronous = false;
							break;
						}
					}
				}
			}
			preterrain1.splat_synchronous = synchronous;
		}
	}
	public virtual void  check_synchronous_terrain_size( terrain_class preterrain1 ){
		if(preterrain1.terrain && preterrain1.terrain.terrainData){
			bool synchronous = true;
			// Uses exact float equality on all three axes, so any difference in x, y or z marks
			// the size as not synchronous.
			if(preterrain1.size.x != preterrain1.terrain.terrainData.size.x ||
				preterrain1.size.y != preterrain1.terrain.terrainData.size.y ||
				preterrain1.size.z != preterrain1.terrain.terrainData.size.z ){
				synchronous = false;
			}
			preterrain1.size_synchronous = synchronous;
		}
	}
	public virtual void  check_synchronous_terrain_resolutions( terrain_class preterrain1 ){
		if(preterrain1.terrain && preterrain1.terrain.terrainData){
			bool synchronous = true;
			// Compares four stored resolutions with their TerrainData counterparts: heightmap,
			// alphamap (stored as splatmap), detail and base map.
			if(preterrain1.heightmap_resolution != preterrain1.terrain.terrainData.heightmapResolution ||
				preterrain1.splatmap_resolution != preterrain1.terrain.terrainData.alphamapResolution ||
				preterrain1.detail_resolution != preterrain1.terrain.terrainData.detailResolution ||
				preterrain1.basemap_resolution != preterrain1.terrain.terrainData.baseMapResolution ){
				synchronous = false;
			}
			preterrain1.resolutions_synchronous = synchronous;
		}
	}
	/// <summary>
	/// Copies texture, tileSize_old, tileOffset, normal_texture, normal_tileSize and height_texture
	/// from the first prototype into the second, field by field, so each list keeps its own
	/// prototype objects.
	/// </summary>
	public virtual void  copy_terrain_splat( splatPrototype_class splatPrototype1, splatPrototype_class splatPrototype2 ){
		splatPrototype2.texture = splatPrototype1.texture;
		splatPrototype2.tileSize_old = splatPrototype1.tileSize_old;
		splatPrototype2.tileOffset = splatPrototype1.tileOffset;
		splatPrototype2.normal_texture = splatPrototype1.normal_texture;
		splatPrototype2.normal_tileSize = splatPrototype1.normal_tileSize;
		splatPrototype2.height_texture = splatPrototype1.height_texture;
	}
	public virtual void  copy_terrain_splats( terrain_class preterrain1, terrain_class preterrain2 ){
		for (int t = 0; t < preterrain1.splatPrototypes.Count; t++) {
			// The target grows by at most one entry per step, which keeps index t valid. For 3
			// source entries and 1 target entry, it grows to 2 at t=0 and to 3 at t=1. Target
			// entries past the source count are left as they are.
			if (preterrain2.splatPrototypes.Count < preterrain1.splatPrototypes.Count) {
				preterrain2.splatPrototypes.Add (new splatPrototype_class ());
			}	
			copy_terrain_splat (preterrain1.splatPrototypes[t], preterrain2.splatPrototypes[t]);
		}
	}
	public virtual void  swap_terrain_splat( terrain_class preterrain1, int splat_number1, int splat_number2 ){
		// Only splat_number2 is range-checked, and an out-of-range second index makes the call do
		// nothing. splat_number1 must already be a valid index.
		if(splat_number2 > -1 && splat_number2 < preterrain1.splatPrototypes.Count){
			//swap values;
			splatPrototype_class temp = preterrain1.splatPrototypes[splat_number1];
			preterrain1.splatPrototypes[splat_number1] = preterrain1.splatPrototypes[splat_number2];
			preterrain1.splatPrototypes[splat_number2] = temp;
		}
	}
	//     tree settings
	public virtual void  set_all_terrain_trees( terrain_class preterrain1 ){
		// The source terrain's prototypes are written first, so every terrain copies its fresh
		// array. Each terrain with a Unity terrain then reads that array back, gets the (0.5, 1,
		// 0.5) color and has its tree_synchronous refreshed.
		set_terrain_trees (preterrain1);
		for (int t=0;t<terrains.Count;t++){
			if(terrains[t].terrain){
				terrains[t].terrain.terrainData.treePrototypes = preterrain1.terrain.terrainData.treePrototypes;
				get_terrain_trees(terrains[t]);
				terrains[t].color_terrain = new Color(0.5f, 1, 0.5f);
				check_synchronous_terrain_trees(terrains[t]);
			}
		}
	}
	/// <summary>
	/// Assigns TreePrototype entries to the terrain only for stored prototypes that have a prefab.
	/// A stored entry without a prefab makes the stored list longer than TerrainData's array, so
	/// check_synchronous_terrain_trees reports false until get_terrain_trees reloads the list.
	/// </summary>
	public virtual void  set_terrain_trees( terrain_class preterrain1 ){
		List<TreePrototype> treePrototypes = new List<TreePrototype>();
		// Prototypes without a prefab are skipped, so each one found fills the last new entry.
		for(int t = 0; t < preterrain1.treePrototypes.Count; t++){
			if(preterrain1.treePrototypes[t].prefab){
				treePrototypes.Add (new TreePrototype() );
				treePrototypes[treePrototypes.Count-1].prefab = preterrain1.treePrototypes[t].prefab;
				treePrototypes[treePrototypes.Count-1].bendFactor = preterrain1.treePrototypes[t].bendFactor;
			}
		}
		preterrain1.terrain.terrainData.treePrototypes = treePrototypes.ToArray();
	}
	public virtual void  get_all_terrain_trees(){
		for (int t=0;t<terrains.Count;t++){
			get_terrain_trees(terrains[t]);
			check_synchronous_terrain_trees(terrains[t]);
		}
	}
	/// <summary>
	/// Rebuilds the stored tree list from scratch, so prefab-less entries left out by
	/// set_terrain_trees disappear here too. Needs preterrain1.terrain and its TerrainData to be
	/// set.
	/// </summary>
	public virtual void  get_terrain_trees( terrain_class preterrain1 ){
		preterrain1.treePrototypes.Clear ();
		for (int t = 0; t < preterrain1.terrain.terrainData.treePrototypes.Length; t++) {
			preterrain1.treePrototypes.Add (new treePrototype_class ());
			preterrain1.treePrototypes[t].prefab = preterrain1.terrain.terrainData.treePrototypes[t].prefab;
			preterrain1.treePrototypes[t].bendFactor = preterrain1.terrain.terrainData.treePrototypes[t].bendFactor;
		}
	}
	/// <summary>
	/// tree_synchronous becomes false on a count difference or at the first index whose prefab or
	/// bendFactor differs, and true otherwise.
	/// </summary>
	public virtual void  check_synchronous_terrain_trees ( terrain_class preterrain1 ){
		if(preterrain1.terrain && preterrain1.terrain.terrainData){
			bool synchronous = true;
			if(preterrain1.treePrototypes.Count != preterrain1.terrain.terrainData.treePrototypes.Length){
				synchronous = false;
			}else{
				for(int t = 0; t < preterrain1.treePrototypes.Count; t++){
					if(preterrain1.treePrototypes[t].prefab != preterrain1.terrain.terrainData.treePrototypes[t].prefab){
						synchronous = false;
						break;
					}
					if(preterrain1.treePrototypes[t].bendFactor != preterrain1.terrain.terrainData.treePrototypes[t].bendFactor){
						synchronous = false;
						break;
					}
				}
			}
			preterrain1.tree_synchronous = synchronous;
		}
	}
	public virtual void  copy_terrain_tree( treePrototype_class treePrototype1, treePrototype_class treePrototype2 ){
		treePrototype2.prefab = treePrototype1.prefab;
		treePrototype2.bendFactor = treePrototype1.bendFactor;
	}
	public virtual void  copy_terrain_trees( terrain_class preterrain1, terrain_class preterrain2 ){
		for (int t = 0; t < preterrain1.treePrototypes.Count; t++) {
			if (preterrain2.treePrototypes.Count < preterrain1.treePrototypes.Count) {
				preterrain2.treePrototypes.Add (new treePrototype_class ());
			}	
			copy_terrain_tree (preterrain1.treePrototypes[t], preterrain2.treePrototypes[t]);
		}
	}
	public virtual void  swap_terrain_tree( terrain_class preterrain1, int tree_number1, int tree_number2 ){
		// Follows the same index rule as swap_terrain_splat.
		if(tree_number2 > -1 && tree_number2 < preterrain1.treePrototypes.Count){
			//swap values;
			treePrototype_class temp = preterrain1.treePrototypes[tree_number1];
			preterrain1.treePrototypes[tree_number1] = preterrain1.treePrototypes[tree_number2];
			preterrain1.treePrototypes[tree_number2] = temp;
		}
	}
	//     detail settings
	public virtual void  set_terrain_details( terrain_class preterrain1 ){
		List<DetailPrototype> detailPrototypes = new List<DetailPrototype>();
		for(int t = 0; t < preterrain1.detailPrototypes.Count; t++){
			if(preterrain1.detailPrototypes[t].prototype || preterrain1.detailPrototypes[t].prototypeTexture){
				detailPrototypes.Add (new DetailPrototype() );
				detailPrototypes[detailPrototypes.Count-1].renderMode = preterrain1.detailPrototypes[t].renderMode;
				// Mesh details get a minimum width and height of -1 and the stored maximum plus 1,
				// and get_terrain_details subtracts the 1 again. Example: a stored maxWidth of 2
				// goes out as 3 and comes back as 2, while the stored minWidth comes back as -1.
				if(preterrain1.detailPrototypes[t].usePrototypeMesh){
					detailPrototypes[detailPrototypes.Count-1].usePrototypeMesh = true;
					detailPrototypes[detailPrototypes.Count-1].prototype = preterrain1.detailPrototypes[t].prototype;
					detailPrototypes[detailPrototypes.Count-1].minWidth = -1;
					detailPrototypes[detailPrototypes.Count-1].maxWidth = preterrain1.detailPrototypes[t].maxWidth+1;
					detailPrototypes[detailPrototypes.Count-1].minHeight = -1;
					detailPrototypes[detailPrototypes.Count-1].maxHeight = preterrain1.detailPrototypes[t].maxHeight+1;
				}else{
					// Texture details pass their width and height range through unchanged.
					detailPrototypes[detailPrototypes.Count-1].prototypeTexture = preterrain1.detailPrototypes[t].prototypeTexture;						
					detailPrototypes[detailPrototypes.Count-1].minWidth = preterrain1.detailPrototypes[t].minWidth;
					detailPrototypes[detailPrototypes.Count-1].maxWidth = preterrain1.detailPrototypes[t].maxWidth;
					detailPrototypes[detailPrototypes.Count-1].minHeight = preterrain1.detailPrototypes[t].minHeight;
					detailPrototypes[detailPrototypes.Count-1].maxHeight = preterrain1.detailPrototypes[t].maxHeight;
				}
				detailPrototypes[detailPrototypes.Count-1].noiseSpread = preterrain1.detailPrototypes[t].noiseSpread;
				detailPrototypes[detailPrototypes.Count-1].healthyColor = preterrain1.detailPrototypes[t].healthyColor;
				detailPrototypes[detailPrototypes.Count-1].dryColor = preterrain1.detailPrototypes[t].dryColor;
				detailPrototypes[detailPrototypes.Count-1].bendFactor = preterrain1.detailPrototypes[t].bendFactor;
			}
		}
		preterrain1.terrain.terrainData.detailPrototypes = detailPrototypes.ToArray();
		preterrain1.detail_scale = 1;
	}
	/// <summary>
	/// Copies every listed field but leaves usePrototypeMesh on the target as it was.
	/// </summary>
	public virtual void  copy_terrain_detail( detailPrototype_class detailPrototype1, detailPrototype_class detailPrototype2 ){
		detailPrototype2.prototype = detailPrototype1.prototype;
		detailPrototype2.prototypeTexture = detailPrototype1.prototypeTexture;
		detailPrototype2.minWidth = detailPrototype1.minWidth;
		detailPrototype2.maxWidth = detailPrototype1.maxWidth;
		detailPrototype2.minHeight = detailPrototype1.minHeight;
		detailPrototype2.maxHeight = detailPrototype1.maxHeight;
		detailPrototype2.noiseSpread = detailPrototype1.noiseSpread;
		detailPrototype2.healthyColor = detailPrototype1.healthyColor;
		detailPrototype2.dryColor = detailPrototype1.dryColor;
		detailPrototype2.renderMode = detailPrototype1.renderMode;
		detailPrototype2.bendFactor = detailPrototype1.bendFactor;
	}
	public virtual void  copy_terrain_details( terrain_class preterrain1, terrain_class preterrain2 ){
		for (int t = 0; t < preterrain1.detailPrototypes.Count; t++) {
			// Grows the target the same way copy_terrain_splats does, one entry per step.
			if (preterrain2.detailPrototypes.Count < preterrain1.detailPrototypes.Count) {
				preterrain2.detailPrototypes.Add (new detailPrototype_class ());
			}	
			copy_terrain_detail (preterrain1.detailPrototypes[t], preterrain2.detailPrototypes[t]);
		}
	}
	public virtual void  swap_terrain_detail( terrain_class preterrain1, int detail_number1, int detail_number2 ){
		// Follows the same index rule as swap_terrain_splat.
		if(detail_number2 > -1 && detail_number2 < preterrain1.detailPrototypes.Count){
			//swap values;
			detailPrototype_class temp = preterrain1.detailPrototypes[detail_number1];
			preterrain1.detailPrototypes[detail_number1] = preterrain1.detailPrototypes[detail_number2];
			preterrain1.detailPrototypes[detail_number2] = temp;
		}
	}
	/// <summary>
	/// Reads each terrain's details and then refreshes its detail check.
	/// </summary>
	public virtual void  get_all_terrain_details(){
		for (int t=0;t<terrains.Count;t++){
			get_terrain_details(terrains[t]);
			check_synchronous_terrain_detail(terrains[t]);
		}
	}
	public virtual void  get_terrain_details( terrain_class preterrain1 ){
		// Grows the stored list by one entry per step, or cuts the entries past the terrain's
		// count, while reading. It relies on usePrototypeMesh already being stored, because that
		// flag decides whether the mesh or texture fields are read.
		for (int t = 0; t < preterrain1.terrain.terrainData.detailPrototypes.Length; t++) {
			if (preterrain1.detailPrototypes.Count < preterrain1.terrain.terrainData.detailPrototypes.Length) {
				preterrain1.detailPrototypes.Add (new detailPrototype_class ());
			}else if (preterrain1.detailPrototypes.Count > preterrain1.terrain.terrainData.detailPrototypes.Length) {
				// On the first pass this cuts every stored entry past the terrain's count in one
				// step, so later passes find the counts equal.
				preterrain1.detailPrototypes.RemoveRange(preterrain1.terrain.terrainData.detailPrototypes.Length, preterrain1.detailPrototypes.Count - preterrain1.terrain.terrainData.detailPrototypes.Length);
			}	
			// The mesh branch reads prototype and takes 1 off both maxima to undo
			// set_terrain_details. The texture branch reads prototypeTexture and the range as it
			// is.
			if(preterrain1.detailPrototypes[t].usePrototypeMesh){
				preterrain1.detailPrototypes[t].prototype = preterrain1.terrain.terrainData.detailPrototypes[t].prototype;
				preterrain1.detailPrototypes[t].minWidth = preterrain1.terrain.terrainData.detailPrototypes[t].minWidth;
				preterrain1.detailPrototypes[t].maxWidth = preterrain1.terrain.terrainData.detailPrototypes[t].maxWidth - 1;
				preterrain1.detailPrototypes[t].minHeight = preterrain1.terrain.terrainData.detailPrototypes[t].minHeight;
				preterrain1.detailPrototypes[t].maxHeight = preterrain1.terrain.terrainData.detailPrototypes[t].maxHeight - 1;
			}else{
				preterrain1.detailPrototypes[t].prototypeTexture = preterrain1.terrain.terrainData.detailPrototypes[t].prototypeTexture;
				preterrain1.detailPrototypes[t].minWidth = preterrain1.terrain.terrainData.detailPrototypes[t].minWidth;
				preterrain1.detailPrototypes[t].maxWidth = preterrain1.terrain.terrainData.detailPrototypes[t].maxWidth;
				preterrain1.detailPrototypes[t].minHeight = preterrain1.terrain.terrainData.detailPrototypes[t].minHeight;
				preterrain1.detailPrototypes[t].maxHeight = preterrain1.terrain.terrainData.detailPrototypes[t].maxHeight;
			}
			preterrain1.detailPrototypes[t].noiseSpread = preterrain1.terrain.terrainData.detailPrototypes[t].noiseSpread;
			preterrain1.detailPrototypes[t].healthyColor = preterrain1.terrain.terrainData.detailPrototypes[t].healthyColor;
			preterrain1.detailPrototypes[t].dryColor = preterrain1.terrain.terrainData.detailPrototypes[t].dryColor;
			preterrain1.detailPrototypes[t].renderMode = preterrain1.terrain.terrainData.detailPrototypes[t].renderMode;
			preterrain1.detailPrototypes[t].bendFactor = preterrain1.terrain.terrainData.detailPrototypes[t].bendFactor;
		}
		// With no detail prototypes on the terrain the loop never runs, so the stored list is
		// cleared here instead.
		if (preterrain1.terrain.terrainData.detailPrototypes.Length == 0) {
			preterrain1.detailPrototypes.Clear ();
		}
	}
}

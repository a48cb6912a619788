/*
 * Connects the tool's per-terrain records (terrain_class) to Unity Terrain objects. It works out
 * the sampling step for an area, reads rendering parameters from the terrains into the records,
 * and writes edited values back to one terrain or to every entry of the shared terrains list. Each
 * rendering setter picks its target by settings_editor: the Terrain component itself when true,
 * otherwise a TerrainDetail component that get_terrain_parameter_settings finds or adds, so that
 * method must run before the non-editor branches can be used. Size and resolution changes go
 * through set_terrain_settings, which rescales the selected area and re-reads settings.
 * terrain_apply writes the generated buffers into a terrain and flushes it; the remaining methods
 * share tree filters and build object entries.
 */
using UnityEngine;

public partial class terraincomposer_save : MonoBehaviour {

	/// <summary>
	/// Sets prearea.step (world units between samples on x and z), conversion_step and resolution
	/// from the chosen resolution_mode. It does nothing when the terrain or its data is missing,
	/// and leaves the area unchanged for a mode that none of the branches handles.
	/// </summary>
	public virtual void set_area_resolution (terrain_class preterrain1, area_class prearea) {
		if (preterrain1.terrain && preterrain1.terrain.terrainData) {
			if (prearea.resolution_mode == resolution_mode_enum.Heightmap) {
				// Heightmap samples include both edges, so the span is divided by resolution - 1.
				// Example: a width of 1000 with heightmapResolution 513 gives 1000 / 512 ≈ 1.953
				// per sample.
				prearea.step.x = (preterrain1.terrain.terrainData.size.x / (preterrain1.terrain.terrainData.heightmapResolution - 1)); 
				prearea.step.y = (preterrain1.terrain.terrainData.size.z / (preterrain1.terrain.terrainData.heightmapResolution - 1)); 
				prearea.conversion_step = prearea.step;
				prearea.resolution = preterrain1.heightmap_resolution;
			} else if (prearea.resolution_mode == resolution_mode_enum.Colormap) {
				// The step divides by the full colormap resolution, while splatmap_conversion just
				// below divides by resolution - 1. Example: a width of 1024 with
				// colormap_resolution 2048 gives a step of 0.5 and a conversion of 1024 / 2047.
				prearea.step.x = (preterrain1.terrain.terrainData.size.x / colormap_resolution); 
				prearea.step.y = (preterrain1.terrain.terrainData.size.z / colormap_resolution);
				// Only this mode writes the terrain's own splatmap_conversion and
				// splatmap_resolution; the other modes change only the area.
				preterrain1.splatmap_conversion.x = (preterrain1.terrain.terrainData.size.x / (colormap_resolution - 1)); 
				preterrain1.splatmap_conversion.y = (preterrain1.terrain.terrainData.size.z / (colormap_resolution - 1));
				preterrain1.splatmap_resolution = colormap_resolution;
				prearea.conversion_step = prearea.step;
				prearea.resolution = colormap_resolution;
			} else if (prearea.resolution_mode == resolution_mode_enum.Splatmap) {
				prearea.step.x = (preterrain1.terrain.terrainData.size.x / preterrain1.terrain.terrainData.alphamapResolution); 
				prearea.step.y = (preterrain1.terrain.terrainData.size.z / preterrain1.terrain.terrainData.alphamapResolution); 
				prearea.conversion_step = prearea.step;
				// The step uses the live alphamapResolution, but resolution uses the stored
				// splatmap_resolution, and these can differ until set_terrain_settings applies the
				// stored value.
				prearea.resolution = preterrain1.splatmap_resolution;
			} else if (prearea.resolution_mode == resolution_mode_enum.Detailmap) {
				prearea.step.x = (preterrain1.terrain.terrainData.size.x / preterrain1.terrain.terrainData.detailResolution); 
				prearea.step.y = (preterrain1.terrain.terrainData.size.z / preterrain1.terrain.terrainData.detailResolution); 
				prearea.conversion_step = prearea.step;
				// As in the splatmap branch, the step comes from the live detailResolution and
				// resolution from the stored detail_resolution.
				prearea.resolution = preterrain1.detail_resolution;
			} else if (prearea.resolution_mode == resolution_mode_enum.Tree) {
				prearea.step.x = (preterrain1.terrain.terrainData.size.x / prearea.tree_resolution); 
				prearea.step.y = (preterrain1.terrain.terrainData.size.z / prearea.tree_resolution); 
				prearea.conversion_step = prearea.step;
				prearea.resolution = prearea.tree_resolution;
			} else if (prearea.resolution_mode == resolution_mode_enum.Object) {
				prearea.step.x = (preterrain1.terrain.terrainData.size.x / prearea.object_resolution); 
				prearea.step.y = (preterrain1.terrain.terrainData.size.z / prearea.object_resolution); 
				prearea.conversion_step = prearea.step;
				prearea.resolution = prearea.object_resolution;
			} else if (prearea.resolution_mode == resolution_mode_enum.Units) {
				// One sample per world unit, so resolution is simply the terrain width. Example: a
				// width of 2000 gives resolution 2000.
				prearea.step.x = 1; 
				prearea.step.y = 1; 
				prearea.conversion_step = prearea.step;
				prearea.resolution = preterrain1.terrain.terrainData.size.x;
			} else if (prearea.resolution_mode == resolution_mode_enum.Custom) {
				// In Custom mode the step set by the user is the input and resolution is derived
				// from it. Example: a width of 1000 with step.x 2 gives 500. Only the x axis feeds
				// the resolution.
				prearea.resolution = preterrain1.terrain.terrainData.size.x / prearea.step.x;
				prearea.conversion_step = prearea.step;
			}
		}
	}
	/// <summary>
	/// Copies preterrain1's settings_editor and settings_runtime flags to every entry in terrains,
	/// then fills each entry's stored parameters from the source that flag selects. Entries without
	/// a Terrain or TerrainData get the flags but no parameter values.
	/// </summary>
	public virtual void get_terrain_parameter_settings (terrain_class preterrain1) {	
		for (int c = 0; c < terrains.Count; c++) {
			terrains[c].settings_editor = preterrain1.settings_editor;
			terrains[c].settings_runtime = preterrain1.settings_runtime;
			if (terrains[c].terrain && terrains[c].terrain.terrainData) {
				if (terrains[c].settings_editor) {
					terrains[c].heightmapPixelError = terrains[c].terrain.heightmapPixelError;
					terrains[c].heightmapMaximumLOD = terrains[c].terrain.heightmapMaximumLOD;
					terrains[c].basemapDistance = terrains[c].terrain.basemapDistance;
					terrains[c].castShadows = terrains[c].terrain.castShadows;
					// draw is read from the record's own editor_draw rather than from the Terrain,
					// because set_terrain_draw hides a terrain in editor mode by zeroing its
					// distances instead of using a draw flag.
					terrains[c].draw = terrains[c].editor_draw;
					terrains[c].treeDistance = terrains[c].terrain.treeDistance;
					terrains[c].detailObjectDistance = terrains[c].terrain.detailObjectDistance;
					terrains[c].detailObjectDensity = terrains[c].terrain.detailObjectDensity;
					terrains[c].treeBillboardDistance = terrains[c].terrain.treeBillboardDistance;
					terrains[c].treeCrossFadeLength = terrains[c].terrain.treeCrossFadeLength;
					terrains[c].treeMaximumFullLODCount = terrains[c].terrain.treeMaximumFullLODCount;
				} else {		
					// In non-editor mode the values live on a TerrainDetail component of the
					// terrain's GameObject. One is added when absent, so script_terrainDetail is
					// set for every entry that has terrain data, which the non-editor setters
					// below rely on.
					terrains[c].script_terrainDetail = (TerrainDetail)terrains[c].terrain.gameObject.GetComponent(typeof(TerrainDetail));
					if (!terrains[c].script_terrainDetail) terrains[c].script_terrainDetail = (TerrainDetail)terrains[c].terrain.gameObject.AddComponent(typeof(TerrainDetail));
					terrains[c].heightmapPixelError = terrains[c].script_terrainDetail.heightmapPixelError;
					terrains[c].heightmapMaximumLOD = terrains[c].script_terrainDetail.heightmapMaximumLOD;
					terrains[c].basemapDistance = terrains[c].script_terrainDetail.basemapDistance;
					terrains[c].castShadows = terrains[c].script_terrainDetail.castShadows;
					terrains[c].draw = terrains[c].script_terrainDetail.draw;
					terrains[c].treeDistance = terrains[c].script_terrainDetail.treeDistance;
					terrains[c].detailObjectDistance = terrains[c].script_terrainDetail.detailObjectDistance;
					terrains[c].detailObjectDensity = terrains[c].script_terrainDetail.detailObjectDensity;
					terrains[c].treeBillboardDistance = terrains[c].script_terrainDetail.treeBillboardDistance;
					terrains[c].treeCrossFadeLength = terrains[c].script_terrainDetail.treeCrossFadeLength;
					terrains[c].treeMaximumFullLODCount = terrains[c].script_terrainDetail.treeMaximumFullLODCount;
				}
			}
		}
	}
	/// <summary>
	/// Writes preterrain2's stored rendering values onto preterrain1's Terrain, so two records can
	/// act as source and target. It does not test preterrain1.terrain for null, and draw and
	/// editor_draw are not carried over.
	/// </summary>
	public virtual void set_terrain_parameters (terrain_class preterrain1, terrain_class preterrain2) {	
		preterrain1.terrain.heightmapPixelError = preterrain2.heightmapPixelError;
		preterrain1.terrain.heightmapMaximumLOD = preterrain2.heightmapMaximumLOD;
		preterrain1.terrain.basemapDistance = preterrain2.basemapDistance;
		preterrain1.terrain.castShadows = preterrain2.castShadows;
		preterrain1.terrain.treeDistance = preterrain2.treeDistance;
		preterrain1.terrain.detailObjectDistance = preterrain2.detailObjectDistance;
		preterrain1.terrain.detailObjectDensity = preterrain2.detailObjectDensity;
		preterrain1.terrain.treeBillboardDistance = preterrain2.treeBillboardDistance;
		preterrain1.terrain.treeCrossFadeLength = preterrain2.treeCrossFadeLength;
		preterrain1.terrain.treeMaximumFullLODCount = preterrain2.treeMaximumFullLODCount;
	}
	/// <summary>
	/// The single-terrain branch writes preterrain1's own stored value. The all-terrain branch also
	/// copies that value into each entry's record before writing it. In both branches the
	/// editor-or-TerrainDetail choice follows preterrain1.settings_editor, not each entry's own
	/// flag.
	/// </summary>
	public virtual void set_terrain_pixelerror (terrain_class preterrain1, bool all_terrain) {
		if (!all_terrain) {
			if (preterrain1.terrain) {
			 	if (preterrain1.settings_editor) {
					preterrain1.terrain.heightmapPixelError = preterrain1.heightmapPixelError;
				} else {
					// Requires script_terrainDetail to have been set, for example by
					// get_terrain_parameter_settings.
					preterrain1.script_terrainDetail.heightmapPixelError = preterrain1.heightmapPixelError;
				}
			}
		} else {
			for (int c = 0; c < terrains.Count; c++) {
				if (terrains[c].terrain) {					
					terrains[c].heightmapPixelError = preterrain1.heightmapPixelError;
					if (preterrain1.settings_editor) {
						terrains[c].terrain.heightmapPixelError = preterrain1.heightmapPixelError;
					} else {
						terrains[c].script_terrainDetail.heightmapPixelError = preterrain1.heightmapPixelError;
					}
				}
			}
		}
	}
	/// <summary>
	/// Follows the same single/all and editor/TerrainDetail pattern as set_terrain_pixelerror, for
	/// heightmapMaximumLOD.
	/// </summary>
	public virtual void set_terrain_heightmap_lod (terrain_class preterrain1, bool all_terrain) {
		if (!all_terrain) {
			if (preterrain1.terrain) {
			 	if (preterrain1.settings_editor) {
					preterrain1.terrain.heightmapMaximumLOD = preterrain1.heightmapMaximumLOD;
				} else {
					preterrain1.script_terrainDetail.heightmapMaximumLOD = preterrain1.heightmapMaximumLOD;
				}
			}
		} else {
			for (int c = 0; c < terrains.Count; c++) {
				if (terrains[c].terrain) {		
					terrains[c].heightmapMaximumLOD = preterrain1.heightmapMaximumLOD;
					if (preterrain1.settings_editor) {
						terrains[c].terrain.heightmapMaximumLOD = preterrain1.heightmapMaximumLOD;
					} else {
						terrains[c].script_terrainDetail.heightmapMaximumLOD = preterrain1.heightmapMaximumLOD;
					}
				}
			}
		}
	}
	/// <summary>
	/// In editor mode a terrain is hidden by setting its detail and tree distances on the Terrain
	/// to 0, and shown by writing the record's stored distances back. The stored distances are left
	/// alone while hidden, so showing restores them. In TerrainDetail mode only the component's
	/// draw flag is toggled.
	/// </summary>
	public virtual void set_terrain_draw (terrain_class preterrain1, bool all_terrain, bool draw) {
		if (!all_terrain) {
			if (preterrain1.terrain) {
			 	if (draw) {
					if (preterrain1.settings_editor) {
						preterrain1.terrain.detailObjectDistance = preterrain1.detailObjectDistance;
						preterrain1.terrain.treeDistance = preterrain1.treeDistance;
						preterrain1.editor_draw = true;	
					} else {
						preterrain1.script_terrainDetail.draw = true;	
					}
				} else {	
					if (preterrain1.settings_editor) {
						preterrain1.terrain.detailObjectDistance = 0;
						preterrain1.terrain.treeDistance = 0;	
						preterrain1.editor_draw = false;	
					} else {
						preterrain1.script_terrainDetail.draw = false;	
					}
				}
			}
		} else {
			for (int c = 0; c < terrains.Count; c++) {
				if (terrains[c].terrain) {					
					if (draw) {
						if (preterrain1.settings_editor) {
							// In the all-terrain branch every entry is restored with preterrain1's
							// distances, not its own stored ones.
							terrains[c].terrain.detailObjectDistance = preterrain1.detailObjectDistance;
							terrains[c].terrain.treeDistance = preterrain1.treeDistance;
							terrains[c].editor_draw = true;	
						} else {
							terrains[c].script_terrainDetail.draw = true;	
						}
					} else {	
						if (preterrain1.settings_editor) {
							terrains[c].terrain.detailObjectDistance = 0;
							terrains[c].terrain.treeDistance = 0;
							terrains[c].editor_draw = false;		
						} else {
							terrains[c].script_terrainDetail.draw = false;
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Same pattern as set_terrain_pixelerror, for basemapDistance; records are updated only for
	/// entries that have a Terrain.
	/// </summary>
	public virtual void set_terrain_basemap_distance (terrain_class preterrain1, bool all_terrain) {
		if (!all_terrain) {
			if (preterrain1.terrain) {
			 	if (preterrain1.settings_editor) {
					preterrain1.terrain.basemapDistance = preterrain1.basemapDistance;
				} else {
					preterrain1.script_terrainDetail.basemapDistance = preterrain1.basemapDistance;
				}
			}
		} else {
			for (int c = 0; c < terrains.Count; c++) {
				if (terrains[c].terrain) {	
					terrains[c].basemapDistance = preterrain1.basemapDistance;
					if (preterrain1.settings_editor) {
						terrains[c].terrain.basemapDistance = preterrain1.basemapDistance;
					} else {
						terrains[c].script_terrainDetail.basemapDistance = preterrain1.basemapDistance;
					}
				}
			}
		}
	}
	/// <summary>
	/// Same pattern, but in the all-terrain branch each record receives the distance before the
	/// Terrain check, so entries without a Terrain are updated too.
	/// </summary>
	public virtual void set_terrain_detail_distance (terrain_class preterrain1, bool all_terrain) {
		if (!all_terrain) {
			if (preterrain1.terrain) {
			 	if (preterrain1.settings_editor) {
					preterrain1.terrain.detailObjectDistance = preterrain1.detailObjectDistance;
				} else {
					preterrain1.script_terrainDetail.detailObjectDistance = preterrain1.detailObjectDistance;
				}
			}
		} else {
			for (int c = 0; c < terrains.Count; c++) {
				terrains[c].detailObjectDistance = preterrain1.detailObjectDistance;
				if (terrains[c].terrain) {	
					if (preterrain1.settings_editor) {
						terrains[c].terrain.detailObjectDistance = preterrain1.detailObjectDistance;
					} else {
						terrains[c].script_terrainDetail.detailObjectDistance = preterrain1.detailObjectDistance;
					}
				}
			}
		}
	}
	/// <summary>
	/// Same pattern as set_terrain_pixelerror, for detailObjectDensity; records are updated only
	/// for entries that have a Terrain.
	/// </summary>
	public virtual void set_terrain_detail_density (terrain_class preterrain1, bool all_terrain) {
		if (!all_terrain) {
			if (preterrain1.terrain) {
			 	if (preterrain1.settings_editor) {
					preterrain1.terrain.detailObjectDensity = preterrain1.detailObjectDensity;
				} else {
					preterrain1.script_terrainDetail.detailObjectDensity = preterrain1.detailObjectDensity;
				}
			}
		} else {
			for (int c = 0; c < terrains.Count; c++) {
				if (terrains[c].terrain) {	
					terrains[c].detailObjectDensity = preterrain1.detailObjectDensity;
					if (preterrain1.settings_editor) {
						terrains[c].terrain.detailObjectDensity = preterrain1.detailObjectDensity;
					} else {
						terrains[c].script_terrainDetail.detailObjectDensity = preterrain1.detailObjectDensity;
					}
				}
			}
		}
	}
	/// <summary>
	/// As in set_terrain_detail_distance, every record in the all-terrain branch is updated,
	/// whether or not it has a Terrain.
	/// </summary>
	public virtual void set_terrain_tree_distance (terrain_class preterrain1, bool all_terrain) {
		if (!all_terrain) {
			if (preterrain1.terrain) {
			 	if (preterrain1.settings_editor) {
					preterrain1.terrain.treeDistance = preterrain1.treeDistance;
				} else {
					preterrain1.script_terrainDetail.treeDistance = preterrain1.treeDistance;
				}
			}
		} else {
			for (int c = 0; c < terrains.Count; c++) {
				terrains[c].treeDistance = preterrain1.treeDistance;
				if (terrains[c].terrain) {
					if (preterrain1.settings_editor) {
						terrains[c].terrain.treeDistance = preterrain1.treeDistance;
					} else {
						terrains[c].script_terrainDetail.treeDistance = preterrain1.treeDistance;
					}
				}
			}
		}
	}
	/// <summary>
	/// Same record-first pattern as set_terrain_tree_distance, for treeBillboardDistance.
	/// </summary>
	public virtual void set_terrain_tree_billboard_distance (terrain_class preterrain1, bool all_terrain) {
		if (!all_terrain) {
			if (preterrain1.terrain) {
			 	if (preterrain1.settings_editor) {
					preterrain1.terrain.treeBillboardDistance = preterrain1.treeBillboardDistance;
				} else {
					preterrain1.script_terrainDetail.treeBillboardDistance = preterrain1.treeBillboardDistance;
				}
			}
		} else {
			for (int c = 0; c < terrains.Count; c++) {
				terrains[c].treeBillboardDistance = preterrain1.treeBillboardDistance;
				if (terrains[c].terrain) {	
					if (preterrain1.settings_editor) {
						terrains[c].terrain.treeBillboardDistance = preterrain1.treeBillboardDistance;
					} else {
						terrains[c].script_terrainDetail.treeBillboardDistance = preterrain1.treeBillboardDistance;
					}
				}
			}
		}
	}
	/// <summary>
	/// The record value treeCrossFadeLength is copied only for entries with a Terrain, as in
	/// set_terrain_pixelerror.
	/// </summary>
	public virtual void set_terrain_tree_billboard_fade_length (terrain_class preterrain1, bool all_terrain) {
		if (!all_terrain) {
			if (preterrain1.terrain) {
			 	if (preterrain1.settings_editor) {
					preterrain1.terrain.treeCrossFadeLength = preterrain1.treeCrossFadeLength;
				} else {
					preterrain1.script_terrainDetail.treeCrossFadeLength = preterrain1.treeCrossFadeLength;
				}
			}
		} else {
			for (int c = 0; c < terrains.Count; c++) {
				if (terrains[c].terrain) {	
					terrains[c].treeCrossFadeLength = preterrain1.treeCrossFadeLength;
					if (preterrain1.settings_editor) {
						terrains[c].terrain.treeCrossFadeLength = preterrain1.treeCrossFadeLength;
					} else {
						terrains[c].script_terrainDetail.treeCrossFadeLength = preterrain1.treeCrossFadeLength;
					}
				}
			}
		}
	}
	/// <summary>
	/// Record-first pattern for treeMaximumFullLODCount, the limit on trees drawn as full meshes.
	/// </summary>
	public virtual void set_terrain_tree_max_mesh (terrain_class preterrain1, bool all_terrain) {
		if (!all_terrain) {
			if (preterrain1.terrain) {
			 	if (preterrain1.settings_editor) {
					preterrain1.terrain.treeMaximumFullLODCount = preterrain1.treeMaximumFullLODCount;
				} else {
					preterrain1.script_terrainDetail.treeMaximumFullLODCount = preterrain1.treeMaximumFullLODCount;
				}
			}
		} else {
			for (int c = 0; c < terrains.Count; c++) {
				terrains[c].treeMaximumFullLODCount = preterrain1.treeMaximumFullLODCount;
				if (terrains[c].terrain) {	
					if (preterrain1.settings_editor) {
						terrains[c].terrain.treeMaximumFullLODCount = preterrain1.treeMaximumFullLODCount;
					} else {
						terrains[c].script_terrainDetail.treeMaximumFullLODCount = preterrain1.treeMaximumFullLODCount;
					}
				}
			}
		}
	}
	/// <summary>
	/// Record-first pattern for castShadows.
	/// </summary>
	public virtual void set_terrain_shadow (terrain_class preterrain1, bool all_terrain) {
		if (!all_terrain) {
			if (preterrain1.terrain) {
			 	if (preterrain1.settings_editor) {
					preterrain1.terrain.castShadows = preterrain1.castShadows;
				} else {
					preterrain1.script_terrainDetail.castShadows = preterrain1.castShadows;
				}
			}
		} else {
			for (int c = 0; c < terrains.Count; c++) {
				terrains[c].castShadows = preterrain1.castShadows;
				if (terrains[c].terrain) {	
					if (preterrain1.settings_editor) {
						terrains[c].terrain.castShadows = preterrain1.castShadows;
					} else {
						terrains[c].script_terrainDetail.castShadows = preterrain1.castShadows;
					}
				}
			}
		}
	}
	/// <summary>
	/// Copies preterrain1's materialTemplate to every entry's Terrain. It acts only when
	/// all_terrain is true and keeps no copy in the records.
	/// </summary>
	public virtual void set_terrain_material (terrain_class preterrain1, bool all_terrain) {
		if (all_terrain) {
			for (int c = 0; c < terrains.Count; c++) {
				if (terrains[c].terrain) {
					terrains[c].terrain.materialTemplate = preterrain1.terrain.materialTemplate;
				}
			}
		}
	}
	/// <summary>
	/// The grass wind settings live on TerrainData and skip the editor/TerrainDetail choice. In the
	/// single-terrain branch only the terrain is written, since the value already comes from the
	/// record.
	/// </summary>
	public virtual void set_terrain_wind_speed (terrain_class preterrain1, bool all_terrain) {
		if (!all_terrain) {
			if (preterrain1.terrain) {
				preterrain1.terrain.terrainData.wavingGrassSpeed = preterrain1.wavingGrassSpeed;
			}
		} else {
			for (int c = 0; c < terrains.Count; c++) {
				if (terrains[c].terrain) {
					terrains[c].terrain.terrainData.wavingGrassSpeed = preterrain1.wavingGrassSpeed;
					terrains[c].wavingGrassSpeed = preterrain1.wavingGrassSpeed;
				}
			}
		}
	}
	/// <summary>
	/// Same as set_terrain_wind_speed, for wavingGrassAmount.
	/// </summary>
	public virtual void set_terrain_wind_amount (terrain_class preterrain1, bool all_terrain) {
		if (!all_terrain) {
			if (preterrain1.terrain) {
				preterrain1.terrain.terrainData.wavingGrassAmount = preterrain1.wavingGrassAmount;
			}
		} else {
			for (int c = 0; c < terrains.Count; c++) {
				if (terrains[c].terrain) {
					terrains[c].terrain.terrainData.wavingGrassAmount = preterrain1.wavingGrassAmount;
					terrains[c].wavingGrassAmount = preterrain1.wavingGrassAmount;
				}
			}
		}
	}
	/// <summary>
	/// Same as set_terrain_wind_speed, for wavingGrassStrength.
	/// </summary>
	public virtual void set_terrain_wind_bending (terrain_class preterrain1, bool all_terrain) {
		if (!all_terrain) {
			if (preterrain1.terrain) {
				preterrain1.terrain.terrainData.wavingGrassStrength = preterrain1.wavingGrassStrength;
			}
		} else {
			for (int c = 0; c < terrains.Count; c++) {
				if (terrains[c].terrain) {
					terrains[c].terrain.terrainData.wavingGrassStrength = preterrain1.wavingGrassStrength;
					terrains[c].wavingGrassStrength = preterrain1.wavingGrassStrength;
				}
			}
		}
	}
	/// <summary>
	/// Same as set_terrain_wind_speed, for the grass tint color.
	/// </summary>
	public virtual void set_terrain_grass_tint (terrain_class preterrain1, bool all_terrain) {
		if (!all_terrain) {
			if (preterrain1.terrain) {
				preterrain1.terrain.terrainData.wavingGrassTint = preterrain1.wavingGrassTint;
			}
		} else {
			for (int c = 0; c < terrains.Count; c++) {
				if (terrains[c].terrain) {
					terrains[c].terrain.terrainData.wavingGrassTint = preterrain1.wavingGrassTint;
					terrains[c].wavingGrassTint = preterrain1.wavingGrassTint;
				}
			}
		}
	}
	/// <summary>
	/// Applies the record's stored sizes and resolutions to the terrain, based on tokens found
	/// anywhere in command: "(res)" for resolutions, "(siz)" for size, and "(all)" for both. It
	/// then re-reads settings through get_terrain_settings with "(con)" put in front of the
	/// command.
	/// </summary>
	public virtual void set_terrain_settings (terrain_class preterrain1, string command) {
		if (preterrain1.terrain) {
			bool siz = false;
			bool all = false;	
			bool res = false;
			if (command.IndexOf("(siz)") != -1) siz = true;
			if (command.IndexOf("(res)") != -1) res = true;
			if (command.IndexOf("(all)") != -1) all = true;
			// The old size is captured before any resize so the selected area can be scaled by
			// the same ratio. Example: a width going from 500 to 1000 maps an area xMax of 250
			// to 500. An old size of zero would give an infinite scale.
			Vector3 oldSize = preterrain1.terrain.terrainData.size;
				
			// Resolutions are applied before size. Each one is assigned only when it differs, so
			// an unchanged map is not rewritten.
			if (res || all) {
				if (preterrain1.terrain.terrainData.heightmapResolution != preterrain1.heightmap_resolution) {
					preterrain1.terrain.terrainData.heightmapResolution = (int)preterrain1.heightmap_resolution;
					// The stored size is assigned again straight after the heightmap resolution
					// changes, so the terrain keeps the record's size through the resize.
					preterrain1.terrain.terrainData.size = preterrain1.size;				
				}				
				if (preterrain1.terrain.terrainData.alphamapResolution != preterrain1.splatmap_resolution) {
					preterrain1.terrain.terrainData.alphamapResolution = (int)preterrain1.splatmap_resolution;				
				}				
				if (preterrain1.terrain.terrainData.baseMapResolution != preterrain1.basemap_resolution) {
					preterrain1.terrain.terrainData.baseMapResolution = (int)preterrain1.basemap_resolution;				
				}				
				// Detail resolution and resolution per patch are always set while resolutions are
				// applied, with no test for a change.
				preterrain1.terrain.terrainData.SetDetailResolution((int)preterrain1.detail_resolution, (int)preterrain1.detail_resolution_per_patch);
			}
			if (siz || all) {
				if (preterrain1.terrain.terrainData.size != preterrain1.size) {			
					preterrain1.terrain.terrainData.size = preterrain1.size;
				}
				Vector2 area_scale;
				// The scale compares the record's new size with the size captured before any
				// change. When only the resolution changed, the ratio is 1.
				area_scale.x = (preterrain1.size.x / oldSize.x);
				area_scale.y = (preterrain1.size.z / oldSize.z);
				// area_max is reset to cover the whole terrain at its new size, with its origin at
				// zero.
				preterrain1.prearea.area_max.xMin = 0;
				preterrain1.prearea.area_max.yMin = 0;
				preterrain1.prearea.area_max.xMax = preterrain1.terrain.terrainData.size.x;
				preterrain1.prearea.area_max.yMax = preterrain1.terrain.terrainData.size.z;
				preterrain1.prearea.area.xMin = preterrain1.prearea.area.xMin * area_scale.x;
				preterrain1.prearea.area.xMax = preterrain1.prearea.area.xMax * area_scale.x;
				preterrain1.prearea.area.yMin = preterrain1.prearea.area.yMin * area_scale.y;
				preterrain1.prearea.area.yMax = preterrain1.prearea.area.yMax * area_scale.y;
			}
			// Runs in every case where the terrain exists, even when the command has none of the
			// three tokens.
			get_terrain_settings(preterrain1, "(con)" + command);
		}		
	}
	/// <summary>
	/// Resets both the full area and the selected area to the terrain's whole x-z extent. Rect is a
	/// struct, so area receives a separate copy and later edits to it leave area_max unchanged.
	/// </summary>
	public virtual void setTerrainAreaMax (terrain_class preterrain1) {
		if (preterrain1.terrain && preterrain1.terrain.terrainData) {
			preterrain1.prearea.area_max = new Rect(0, 0, preterrain1.terrain.terrainData.size.x, preterrain1.terrain.terrainData.size.z);
			preterrain1.prearea.area = preterrain1.prearea.area_max;
		}
	}
	/// <summary>
	/// Copies preterrain1's area mode, rectangle, step and tree/object resolutions to every entry,
	/// then refreshes each entry's mode text and sets its color_terrain to a fixed color.
	/// preterrain1 is updated as well if it is itself in the list.
	/// </summary>
	public virtual void set_all_terrain_area (terrain_class preterrain1) {
		for (int c = 0; c < terrains.Count; c++) {
			terrains[c].prearea.resolution_mode = preterrain1.prearea.resolution_mode;
			terrains[c].prearea.area = preterrain1.prearea.area;
			terrains[c].prearea.step = preterrain1.prearea.step;
			terrains[c].prearea.tree_resolution = preterrain1.prearea.tree_resolution;
			terrains[c].prearea.object_resolution = preterrain1.prearea.object_resolution;
			terrains[c].prearea.set_resolution_mode_text();
			terrains[c].color_terrain = new Color(0.5f, 1, 0.5f);
		}	
	}
	/// <summary>
	/// Copies size and/or resolutions from preterrain1 into every entry, then applies and re-reads
	/// each one. Only "(siz)" and "(res)" control copying; with "(all)" alone, set_terrain_settings
	/// applies each entry's own stored values unchanged.
	/// </summary>
	public virtual void set_all_terrain_settings (terrain_class preterrain1, string command) {
		bool siz = false;
		bool res = false;
		if (command.IndexOf("(siz)") != -1) siz = true;
		if (command.IndexOf("(res)") != -1) res = true;
		for (int c = 0; c < terrains.Count; c++) {
			if (siz) {
				terrains[c].size = preterrain1.size;
			}
			if (res) {
				terrains[c].heightmap_resolution = preterrain1.heightmap_resolution;
				terrains[c].splatmap_resolution = preterrain1.splatmap_resolution;
				terrains[c].detail_resolution = preterrain1.detail_resolution;
				terrains[c].basemap_resolution = preterrain1.basemap_resolution;
				terrains[c].detail_resolution_per_patch = preterrain1.detail_resolution_per_patch;
			}
			terrains[c].color_terrain = new Color(0.5f, 1, 0.5f);
			// Receives the same command, so "(all)" here applies both size and resolution.
			set_terrain_settings(terrains[c], command);
			get_terrain_settings(terrains[c], command);
		}
	}
	/// <summary>
	/// Activates every object collected in placedObjects and then empties the list, so a second
	/// call does nothing until new objects are placed.
	/// </summary>
	public virtual void object_apply () {
		if (object_output && placedObjects.Count > 0) {
			for (int c = 0; c < placedObjects.Count; c++) {
				placedObjects[c].SetActive(true);
			}
			placedObjects.Clear();
		}
	}
	/// <summary>
	/// Writes the shared generated buffers into one terrain in a fixed order: color, splat, grass,
	/// heights, trees, then Flush. Each step runs only when its output flag is set.
	/// </summary>
	public virtual void terrain_apply (terrain_class preterrain1) {
		if (runtime || settings.direct_colormap) {
			if (color_output) {
				preterrain1.ColorGlobal.Apply();
			}
		}
		// Splat textures are applied for splat output, and also for color output when the color is
		// neither exported nor written directly to the colormap.
		if (splat_output || (color_output && !button_export && !settings.direct_colormap)) {
			for (int k = 0; k < preterrain1.splat_alpha.Length; k++) {
				preterrain1.splat_alpha[k].Apply();
			}
			// Reads the 1x1 alphamap sample at the origin and writes it back unchanged.
			float[,,] pretexturemap = preterrain1.terrain.terrainData.GetAlphamaps(0,0, 1, 1);
			preterrain1.terrain.terrainData.SetAlphamaps(0, 0, pretexturemap);
		}
		if (grass_output) {
			for (int d = 0; d < preterrain1.grass.Length; d++) {
				// Each grass layer d is written from grass_detail[d], and that buffer is then set
				// to zero so it starts empty for the next terrain. Clearing covers
				// detail_resolution by detail_resolution entries.
				preterrain1.terrain.terrainData.SetDetailLayer(0,0, d, grass_detail[d].detail);
				for (int t1 = 0; t1 < preterrain1.detail_resolution; t1++) { 
					for (int r1 = 0; r1 < preterrain1.detail_resolution; r1++) {
						grass_detail[d].detail[r1, t1] = 0;
					}
				}
			}
		}
		if (heightmap_output) {
			// Writes the whole shared heights array starting at the terrain's origin. Smoothing,
			// when requested, runs only after this write.
			preterrain1.terrain.terrainData.SetHeights(0, 0, heights);
			if (smooth_command) {
				smooth_terrain(preterrain1, smooth_tool_layer_strength);
			}
		}
		if (tree_output) {
			// The tree list replaces the terrain's trees entirely; an empty tree_instances list
			// removes every tree.
			preterrain1.terrain.terrainData.treeInstances = new TreeInstance[tree_instances.Count];
			preterrain1.terrain.terrainData.treeInstances = tree_instances.ToArray();	
		}
		preterrain1.terrain.Flush();
	}
	/// <summary>
	/// Flushes only entries that have a Terrain and are marked active.
	/// </summary>
	public virtual void FlushTerrains () {	
		for (int c = 0; c < terrains.Count; c++) {
			if (terrains[c].terrain != null && terrains[c].active == true) {
				terrains[c].terrain.Flush();
			}
		}
	}
	/// <summary>
	/// Each splat texture holds four alpha layers in its r, g, b and a channels. Example:
	/// alpha_index 6 reads texture 6 / 4 = 1, channel 6 - 4 = 2, the blue channel.
	/// </summary>
	public virtual float get_terrain_alpha (terrain_class preterrain1, int local_x, int local_y, int alpha_index) {
		int texture_index = alpha_index / 4;
		return preterrain1.splat_alpha[texture_index].GetPixel(local_x, local_y)[alpha_index - texture_index * 4];
	}
	/// <summary>
	/// Replaces the prefilter of every active tree, or of all trees when all is true, with a copy
	/// of tree tree_number's prefilter. The old filters are erased first, and the source tree keeps
	/// its own.
	/// </summary>
	public virtual void set_all_tree_filters (tree_output_class tree_output, int tree_number, bool all) {
		for (int c = 0; c < tree_output.tree.Count; c++) {
			if (tree_output.tree_value.active[c] || all) {
				if (c != tree_number) {
					erase_filters(tree_output.tree[c].prefilter);
					tree_output.tree[c].prefilter = copy_prefilter(tree_output.tree[tree_number].prefilter);
				}
				// Brightens the tree's color once to mark it as changed. Example: a red of 1.0
				// becomes 1.5, and since 1.5 is not below 1.5, later calls leave it unchanged.
				if (tree_output.tree[c].color_tree[0] < 1.5f) {
					tree_output.tree[c].color_tree = tree_output.tree[c].color_tree + new Color(0.5f, 0.5f, 0.5f, 0.5f);
				}
			}
		}
	}
	/// <summary>
	/// Same selection and color mark as set_all_tree_filters, for precolor_range, but the target's
	/// old range is not erased before it is replaced.
	/// </summary>
	public virtual void set_all_tree_precolor_range (tree_output_class tree_output, int tree_number, bool all) {
		for (int c = 0; c < tree_output.tree.Count; c++) {
			if (tree_output.tree_value.active[c] || all) {
				if (c != tree_number) {
					tree_output.tree[c].precolor_range = copy_precolor_range(tree_output.tree[tree_number].precolor_range);
				}
				if (tree_output.tree[c].color_tree[0] < 1.5f) {
					tree_output.tree[c].color_tree = tree_output.tree[c].color_tree + new Color(0.5f, 0.5f, 0.5f, 0.5f);
				}
			}
		}
	}
	
	/// <summary>
	/// Returns false when no search object is set or it has no child. Index 0 of
	/// GetComponentsInChildren is the search object itself, so children start at 1.
	/// </summary>
	public virtual bool set_auto_object (object_output_class object_output) {
	string last_name;
	if (object_output.search_object == null) {
		return false;
	} else {	
		Transform[] transform_folder = object_output.search_object.GetComponentsInChildren<Transform>();
		if (transform_folder.Length < 2) return false;
		// add_object is given the current count, and the new entry is then read at Count - 1, the
		// last position.
		add_object(object_output, object_output.@object.Count);
		object_output.@object[object_output.@object.Count - 1].object1 = transform_folder[1].gameObject;
		last_name = transform_folder[1].name;
		// A name is compared only with the last name that was added, so only consecutive
		// duplicates in the depth-first child order are merged. A duplicate is deleted from the
		// scene when search_erase_doubles is set, and otherwise simply skipped.
		for (int c = 2; c < transform_folder.Length; c++) {				
			if (transform_folder[c].name != last_name) {
				add_object(object_output, object_output.@object.Count);
				object_output.@object[object_output.@object.Count - 1].object1 = transform_folder[c].gameObject;
				last_name = transform_folder[c].name;
			} else if (object_output.search_erase_doubles) {
				DestroyImmediate(transform_folder[c].gameObject);
			}
		}	
		return true;
	}
	}
}

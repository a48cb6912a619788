/*
 * Passes the four Terrain fields set on this component to the Terrain on the same GameObject once,
 * when Start runs.
 */
using UnityEngine;
 

		[System.Serializable]
public class TerrainNeighbors : MonoBehaviour
{
    public 		Terrain       left;
    public 		Terrain       top;
    public 		Terrain       right;
    public 		Terrain       bottom;
 
    public TerrainNeighbors() { }
 
 
    public virtual void  Start() 
    {
        Terrain t = (Terrain) GetComponent(typeof(Terrain));

		t.SetNeighbors(left,top,right,bottom);
		
		
    }
}

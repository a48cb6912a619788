using UnityEngine;

/// <summary>
/// Sets the render queue in Awake.  Can set multiple queues if the object's
/// renderer has multiple materials.
/// </summary>
[AddComponentMenu("Rendering/SetRenderQueue")]
public class SetRenderQueue : MonoBehaviour
{
	[SerializeField] protected int[] m_queues = new int[] { 3000 };

	protected void Awake()
	{
		Material[] materials = GetComponent<Renderer>().materials;

		// Materials and queues are paired by index, and any extras on either side are left
		// unchanged.
		for(int i = 0; i < materials.Length && i < m_queues.Length; ++i)
		{
			materials[i].renderQueue = m_queues[i];
		}
	}
}

using UnityEngine;

/// <summary>
/// Extra meshes of a model (flames, effects) that the hangar preview switches off.
/// </summary>
public class MeshSubHangar : MonoBehaviour
{
	public GameObject[] m_objSubMeshes;

	public void DisableSubMesh(bool _active)
	{
		if(m_objSubMeshes == null)
			return;

		for(int i = 0; i < m_objSubMeshes.Length; i++) {
			if(m_objSubMeshes[i] != null)
				m_objSubMeshes[i].SetActive(_active);
		}
	}
}

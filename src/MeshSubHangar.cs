using UnityEngine;

/// <summary>
/// Extra meshes of a model (flames, effects) that the hangar preview switches off.
/// </summary>
public class MeshSubHangar : MonoBehaviour
{
	public GameObject[] m_objSubMeshes = new GameObject[0];

	public void DisableSubMesh(bool _active)
	{
		foreach (GameObject _obj in m_objSubMeshes)
			_obj.SetActive(_active);
	}
}

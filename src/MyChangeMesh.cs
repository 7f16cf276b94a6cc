/*
 * Swaps the mesh on a MeshFilter by picking an entry from a list of meshes. Start finds the filter
 * on the same object if none was assigned, then applies the stored index. Setting MeshIndex stores
 * the value and applies it right away. Indexes that are negative or past the end of the list leave
 * the current mesh unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class MyChangeMesh : MonoBehaviour
{
	//-----------------------------------------------------------------------------
	/// 매시필터
	//-----------------------------------------------------------------------------
	public MeshFilter m_meshFilter;
	//-----------------------------------------------------------------------------
	/// 메쉬 캐시
	//-----------------------------------------------------------------------------
	public List<Mesh> m_meshList;
	//-----------------------------------------------------------------------------
	/// 인덱스
	//-----------------------------------------------------------------------------
	private int m_nIndex = -1;		
	/// <summary>
	/// The setter keeps the new value even when ChangeMesh ignores it, so the getter can return an
	/// index that no mesh matches.
	/// </summary>
	public int MeshIndex
	{
		get { return m_nIndex; }
		set { m_nIndex = value; ChangeMesh(m_nIndex); }
	}

	/// <summary>
	/// The filter lookup comes first so the index set in the Inspector can be applied; with the
	/// default -1 nothing changes.
	/// </summary>
	void Start ()
	{
		//-------------------------------------------------------------
		// 캐싱
		//-------------------------------------------------------------
		if ( m_meshFilter == null )
		{
			m_meshFilter = GetComponent< MeshFilter >();
		}
		
		//-------------------------------------------------------------
		// 초기화
		//-------------------------------------------------------------
		ChangeMesh ( m_nIndex );
	}

	//-----------------------------------------------------------------------------
	/// <summary>
	/// 인덱스로 메시를 변경한다.
	/// </summary>
	//-----------------------------------------------------------------------------
	public void ChangeMesh ( int _index )
	{
		//-------------------------------------------------------------
		// 에러체크
		//-------------------------------------------------------------
		if ( _index < 0 || m_meshList == null ||  m_meshFilter == null )
		{
			return;
		}
		
		//-------------------------------------------------------------
		// 메시 변경
		//-------------------------------------------------------------
		if (m_meshList.Count > _index)
		{
			// With three meshes, index 2 assigns the third and index 3 does nothing.
			m_meshFilter.mesh = m_meshList [_index];
		}
	}
}

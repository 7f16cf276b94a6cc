using UnityEngine;

public class MyHangarPreview : MonoBehaviour
{
	public GameObject m_RobotPreview;
	public GameObject m_Airplane;
	
	void OnEnable()
	{
		if( m_RobotPreview != null )
			m_RobotPreview.SetActive( false );
		
		if( m_Airplane != null )
			m_Airplane.SetActive( false );
	}
	
	public void Preview( GameObject _prefab )
	{
		// Destroy is deferred until the end of the frame, so every existing child is queued before
		// the new robot is parented.
		for( int i = 0; i < transform.childCount; ++i )
			Destroy( transform.GetChild(i).gameObject );
		
		// The prefab's own rotation is kept and only the position follows this holder.
		GameObject newRobot = Instantiate( _prefab, transform.position, _prefab.transform.rotation ) as GameObject;
		
		newRobot.transform.parent = transform;
		
		MeshSubHangar msh = newRobot.GetComponent<MeshSubHangar>();
		if( msh != null )
		{
			msh.DisableSubMesh(false);
		}
	}
	
	public void HangarPreviewOFF()
	{
		if( m_RobotPreview != null )
			m_RobotPreview.SetActive( false );
		
		if( m_Airplane != null )
			m_Airplane.SetActive( true );
		
		gameObject.SetActive( false );
	}
	
	void OnDisable()
	{

	}
}

using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The in-game jobs (bullets, boss drops, special skill, pause, revival, results, level up, replay,
// hangar), each run from its message or button through the engine's frame loop.
public class InGameTests
{
	static T Make<T>(string name, GameObject parent = null) where T : Component
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	[Fact]
	public void ReplayButton_TogglesRecording_LabelAndColour()
	{
		FrameLoop.Reset();
		var gm = Make<GameManager>("GameManager");
		var button = Make<ReplayButton>("Replay");
		button.txtStatus = Make<UILabel>("Status", button.gameObject);
		button.spriteMic = Make<UISprite>("Mic", button.gameObject);
		FrameLoop.Step();

		button.SendMessage("Recording");
		Assert.True(gm.m_bRecording_Start && gm.m_bRecording);
		Assert.Equal("[ff0000]REC[-]", button.txtStatus.text);
		Assert.Equal(Color.red, button.spriteMic.color);

		button.SendMessage("Recording");
		Assert.False(gm.m_bRecording_Start || gm.m_bRecording);
		Assert.Equal("[000000]REC[-]", button.txtStatus.text);
		Assert.Equal(Color.black, button.spriteMic.color);
	}

	[Fact]
	public void MyHangarPreview_ClearsEveryOldModel_AndShowsTheChosenOne()
	{
		FrameLoop.Reset();
		var robot = new GameObject("Robot");
		var airplane = new GameObject("Airplane");
		var holderObject = new GameObject("Holder");
		holderObject.SetActive(false);
		var holder = holderObject.AddComponent<MyHangarPreview>();
		holder.m_RobotPreview = robot; holder.m_Airplane = airplane;
		holderObject.SetActive(true);
		holder.transform.position = new Vector3(1, 2, 3);
		for (int i = 0; i < 3; i++) new GameObject("Old" + i).transform.parent = holder.transform;
		FrameLoop.Step();
		Assert.False(robot.activeSelf || airplane.activeSelf);

		var model = Make<MeshSubHangar>("Model");
		var flame = new GameObject("Flame");
		flame.transform.parent = model.transform;
		model.m_objSubMeshes = new[] { flame };
		model.transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));

		holder.SendMessage("Preview", model.gameObject);
		FrameLoop.Step();
		Assert.Equal(1, holder.transform.childCount);
		Transform shown = holder.transform.GetChild(0);
		Assert.NotSame(model.transform, shown);
		Assert.Equal(new Vector3(1, 2, 3), shown.position);
		Assert.Equal(model.transform.rotation, shown.rotation);
		Assert.False(shown.GetComponent<MeshSubHangar>().m_objSubMeshes[0].activeSelf);
		Assert.True(flame.activeSelf);

		holder.HangarPreviewOFF();
		Assert.True(airplane.activeSelf);
		Assert.False(holder.gameObject.activeSelf);
	}
}

/*
 * Tests that drive in-game UI components through the FrameLoop harness and check what they show
 * after a set number of frames or once a condition is met. Every test first calls FrameLoop.Reset,
 * then builds its objects with Make or AddComponent and wires the component's public fields by
 * hand. The Tween helper creates the tweeners that the components under test later play.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestScene;

// In-game UI pieces (skill banner, timed item counters, panels, help window, mesh switch), driven
// through the engine's frame loop.
public class InGameUiTests
{
	/// <summary>
	/// Adds a tweener that stays disabled until the component under test starts it, then sets its
	/// public "from" and "to" fields by reflection. If T has no public field with one of those
	/// names, GetField returns null and SetValue throws.
	/// </summary>
	static T Tween<T>(GameObject go, Vector3 from, Vector3 to, float duration) where T : UITweener
	{
		T tw = go.AddComponent<T>();
		tw.enabled = false;
		tw.duration = duration;
		typeof(T).GetField("from").SetValue(tw, from);
		typeof(T).GetField("to").SetValue(tw, to);
		return tw;
	}

	[Fact]
	public void SpecialSkillUI_ShowsLocalizedSprite_SlidesIn_AndHidesAfterDelay()
	{
		FrameLoop.Reset();
		var go = new GameObject("SkillBanner");
		go.SetActive(false);
		go.AddComponent<UISprite>();
		TweenPosition tp = Tween<TweenPosition>(go, new Vector3(-500, 0, 0), Vector3.zero, 0.5f);
		// Points the tween's finish callback at the banner so EventEnd runs once the slide-in
		// ends.
		tp.eventReceiver = go; tp.callWhenFinished = "EventEnd";
		// Starts the banner at the tween's start point, so the later check that it returns there
		// is meaningful.
		go.transform.localPosition = tp.from;
		var ui = go.AddComponent<SpecialSkillUI>();
		ui.m_strSpriteNames = new[] { "SkillBanner_Nitro", "SkillBanner_Shield" };

		// Index 1 picks "SkillBanner_Shield", which the asserted sprite name shows was mapped to
		// "ui_skill_shield".
		ui.ShowSprite(1);
		Assert.True(go.activeSelf);
		Assert.Equal("ui_skill_shield", go.GetComponent<UISprite>().spriteName);
		FrameLoop.Run(20);
		Assert.Equal(Vector3.zero, go.transform.localPosition);
		Assert.True(go.activeSelf && ui.m_bEvent);

		// The banner hides itself later with no further call, and the Time.time range below checks
		// when that happens.
		Assert.True(FrameLoop.RunUntil(() => !go.activeSelf, 90));
		Assert.False(ui.m_bEvent);
		Assert.Equal(tp.from, go.transform.localPosition);
		Assert.InRange(Time.time, 2.4f, 2.7f);
	}

	[Fact]
	public void GetTimeItemInfo_CountsItems_AndDrainsItsTimer()
	{
		FrameLoop.Reset();
		var info = Make<GetTimeItemInfo>("Magnet");
		info.m_objCountLabel = Make<UILabel>("Count", info.gameObject).gameObject;
		info.m_RoundSprite = Make<UISprite>("Round", info.gameObject);
		info.gameObject.SetActive(false);

		// AddItemCount returns the new count, so two calls give 1 and then 2. The label reads "2"
		// after the second call.
		Assert.Equal(1, info.AddItemCount(null, 2f));
		Assert.Equal(2, info.AddItemCount(null, 5f));
		Assert.True(info.gameObject.activeSelf);
		Assert.Equal("2", info.m_objCountLabel.GetComponent<UILabel>().text);
		FrameLoop.Run(30);
		// After 30 frames the round fill is expected to be about half spent.
		Assert.InRange(info.m_RoundSprite.fillAmount, 0.45f, 0.55f);

		// The first use drops the count to 1 and GetDuration then reports 2f. The second use drops
		// it to 0, which hides the counter and sets its label to "0".
		Assert.Equal(1, info.UsedItemCount());
		Assert.Equal(2f, info.GetDuration());
		Assert.Equal(0, info.UsedItemCount());
		Assert.False(info.gameObject.activeSelf);
		Assert.Equal("0", info.m_objCountLabel.GetComponent<UILabel>().text);
	}

	[Fact]
	public void GetItemList_ShowsEachTimedItemInArrivalOrder_AndDropsSpentOnes()
	{
		FrameLoop.Reset();
		var list = Make<GetItemList>("ItemList");
		list.m_vPosition = new[] { new Vector3(0, 0, 0), new Vector3(0, -80, 0) };
		var items = new List<GetTimeItemInfo>();
		foreach (string name in new[] { "Magnet", "Shield" })
		{
			var info = Make<GetTimeItemInfo>(name, list.gameObject);
			info.m_objItemList = list.gameObject;
			info.m_objCountLabel = Make<UILabel>("Count", info.gameObject).gameObject;
			info.m_RoundSprite = Make<UISprite>("Round", info.gameObject);
			info.gameObject.SetActive(false);
			items.Add(info);
		}

		// Magnet arrives first and takes slot 0. Shield arrives second and takes slot 1, and
		// adding Shield a second time does not give it a new slot.
		items[0].AddItemCount(list.gameObject, 3f);
		items[1].AddItemCount(list.gameObject, 3f);
		items[1].AddItemCount(list.gameObject, 3f);
		FrameLoop.Step();
		Assert.True(items[0].gameObject.activeSelf && items[1].gameObject.activeSelf);
		Assert.Equal(list.m_vPosition[1], items[1].transform.localPosition);

		items[0].UsedItemCount();
		// Once Magnet is spent, Shield moves up into slot 0 within two frames.
		FrameLoop.Run(2);
		Assert.False(items[0].gameObject.activeSelf);
		Assert.Equal(list.m_vPosition[0], items[1].transform.localPosition);
	}

	[Fact]
	public void SuperNitroPanel_ShrinksInTwoStages_ThenDestroysItself()
	{
		FrameLoop.Reset();
		var panel = Make<SuperNitroPanel>("SuperNitro");
		var pop = new GameObject("Pop");
		pop.transform.parent = panel.transform;
		panel.m_objPopParent = pop;
		panel.m_vHideScale_00 = new Vector3(1.2f, 1.2f, 1f);
		panel.m_vHideScale_01 = Vector3.zero;

		// After 36 frames the first stage has reached m_vHideScale_00. The panel then destroys
		// itself within 20 more frames, and Unity's overloaded == reports a destroyed object as
		// null.
		panel.SendMessage("HideStart");
		FrameLoop.Run(36);
		Assert.Equal(panel.m_vHideScale_00, pop.transform.localScale);
		Assert.True(panel != null);

		Assert.True(FrameLoop.RunUntil(() => panel == null, 20));
		Assert.True(pop == null);
	}

	[Fact]
	public void PanelAction_PingPong_ShowsThenHidesAndDeactivates()
	{
		FrameLoop.Reset();
		var panel = Make<PanelAction>("Menu");
		panel.m_vShowPosition = new Vector3(0, 0, 0);
		panel.m_vHidePosition = new Vector3(0, -600, 0);
		panel.m_dwDuration = 0.5f;
		panel.m_bHide = true;
		panel.transform.localPosition = panel.m_vHidePosition;
		panel.gameObject.SetActive(false);

		// The panel is shown and flagged as not finished, then slides to the show position. It
		// then returns to the hide position on its own, deactivates, and stays inactive for the
		// following 30 frames.
		panel.ShowPanelWithPingpong();
		Assert.True(panel.gameObject.activeSelf);
		Assert.False(panel.GetActionEnd);
		Assert.True(FrameLoop.RunUntil(() => panel.GetActionEnd, 20));
		Assert.Equal(panel.m_vShowPosition, panel.transform.localPosition);

		Assert.True(FrameLoop.RunUntil(() => !panel.gameObject.activeSelf, 40));
		Assert.Equal(panel.m_vHidePosition, panel.transform.localPosition);
		FrameLoop.Run(30);
		Assert.False(panel.gameObject.activeSelf);
	}

	[Fact]
	public void ShowHelpWindow_ClickFillsAndOpens_PressReleaseCloses()
	{
		FrameLoop.Reset();
		var window = new GameObject("HelpWindow");
		window.SetActive(false);
		var info = window.AddComponent<ShowHelpWindowInfo>();
		info.isAutoTween = true;
		info.uiTitle = Make<UILabel>("Title", window);
		info.uiDescription = Make<UILabel>("Desc", window);
		TweenScale ts = Tween<TweenScale>(info.uiTitle.gameObject, Vector3.zero, Vector3.one, 0.3f);
		var button = Make<ShowHelpWindowButton>("HelpButton");
		button._Window = info;
		button.strTitle = "Help_Title_Skill";
		button.strDescription = "Help_Desc_Skill";

		// While isPressType is true, a click is still handled but does not open the window.
		button.isPressType = true;
		Assert.True(UICamera.Click(button.gameObject));
		Assert.False(window.activeSelf);

		button.isPressType = false;
		// A click-type button fills the title and description from its localized keys, opens the
		// window and plays the title's scale tween.
		UICamera.Click(button.gameObject);
		Assert.True(window.activeSelf);
		Assert.Equal("Special skill", info.uiTitle.text);
		Assert.Equal("Fill the gauge, then tap the button to use the skill.", info.uiDescription.text);
		FrameLoop.Run(15);
		Assert.Equal(Vector3.one, ts.transform.localScale);

		button.isPressType = true;
		// Releasing a press-type button closes the window and reverses the scale back to zero.
		UICamera.Press(button.gameObject, false);
		Assert.True(FrameLoop.RunUntil(() => !window.activeSelf, 20));
		Assert.Equal(Vector3.zero, ts.transform.localScale);
	}

	[Fact]
	public void MyChangeMesh_AppliesTheIndexedMesh()
	{
		FrameLoop.Reset();
		var change = Make<MyChangeMesh>("Robot");
		var filter = change.gameObject.AddComponent<MeshFilter>();
		change.m_meshList = new List<Mesh> { new Mesh(), new Mesh() };

		// The index is applied on the next frame. After that, a change takes effect at once, and
		// an out-of-range index such as 5 leaves the current mesh as it is.
		change.MeshIndex = 1;
		Assert.Null(filter.mesh);
		FrameLoop.Step();
		Assert.Same(change.m_meshList[1], filter.mesh);
		change.MeshIndex = 0;
		Assert.Same(change.m_meshList[0], filter.mesh);
		change.MeshIndex = 5;
		Assert.Same(change.m_meshList[0], filter.mesh);
	}
}

/*
 * Checks the in-game components one at a time. Each test resets FrameLoop, builds only the
 * GameObjects and fields the component reads, sends the message, key or click a player would, and
 * steps frames until the asserted state appears. The frame limits passed to RunUntil bound how
 * long a job may take. Only the tests that talk to the server start a GameServer into the field,
 * which Dispose stops when it is set. The static builders wire each screen, and Spawned records
 * the copies a job makes so the tests can count them.
 */
using System.Collections.Generic;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using static TestScene;

// The in-game jobs (bullets, boss drops, special skill, pause, revival, results, level up, replay,
// hangar), each run from its message or button through the engine's frame loop.
public class InGameTests : System.IDisposable
{
	// The tests that play against the server stand-in start it; it stops after each.
	GameServer server;

	public void Dispose()
	{
		// Null-conditional, because tests that need no server leave the field null.
		server?.Stop();
	}

	// Keeps every object it wakes on, so a test can see the copies a job made.
	class Spawned : MonoBehaviour
	{
		/// <summary>
		/// Static and shared by all tests; Prefab clears it, so Count only sees objects from the
		/// current test.
		/// </summary>
		public static readonly List<GameObject> All = new List<GameObject>();
		/// <summary>
		/// Awake also runs on every Instantiate copy, so the clones register themselves here too.
		/// </summary>
		void Awake() { All.Add(gameObject); }
		public static GameObject Prefab(string name) { All.Clear(); return new GameObject(name).AddComponent<Spawned>().gameObject; }
		/// <summary>
		/// Destroyed objects compare equal to null and are skipped.
		/// </summary>
		public static int Count(string name) { return All.FindAll(go => go != null && go.name == name).Count; }
	}

	[Fact]
	public void ReplayButton_TogglesRecording_LabelAndColour()
	{
		FrameLoop.Reset();
		var gm = Make<GameManager>("GameManager");
		var button = Make<ReplayButton>("Replay");
		button.txtStatus = Make<UILabel>("Status", button.gameObject);
		button.spriteMic = Make<UISprite>("Mic", button.gameObject);
		// One frame so the button can find its GameManager before the first message.
		FrameLoop.Step();

		// The first Recording sets both GameManager flags and turns the label and mic red; the
		// second clears them and turns both black.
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
		// The holder stays inactive while its preview fields are set, so its startup code sees
		// them.
		holderObject.SetActive(false);
		var holder = holderObject.AddComponent<MyHangarPreview>();
		holder.m_RobotPreview = robot; holder.m_Airplane = airplane;
		holderObject.SetActive(true);
		holder.transform.position = new Vector3(1, 2, 3);
		// Three leftover children that the preview must clear.
		for (int i = 0; i < 3; i++) new GameObject("Old" + i).transform.parent = holder.transform;
		FrameLoop.Step();
		// The first frame hides both the robot and the airplane.
		Assert.False(robot.activeSelf || airplane.activeSelf);

		var model = Make<MeshSubHangar>("Model");
		var flame = new GameObject("Flame");
		flame.transform.parent = model.transform;
		model.m_objSubMeshes = new[] { flame };
		model.transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
		var skins = model.gameObject.AddComponent<MyChangeMesh>();
		skins.m_meshFilter = model.gameObject.AddComponent<MeshFilter>();
		skins.m_meshList = new List<Mesh> { new Mesh(), new Mesh() };

		// Preview copies the model: the holder ends with one child, a copy at the holder's
		// position with the model's rotation. Sub-meshes are hidden on the copy only.
		holder.SendMessage("Preview", model.gameObject);
		FrameLoop.Step();
		Assert.Equal(1, holder.transform.childCount);
		Transform shown = holder.transform.GetChild(0);
		Assert.NotSame(model.transform, shown);
		Assert.Equal(new Vector3(1, 2, 3), shown.position);
		Assert.Equal(model.transform.rotation, shown.rotation);
		Assert.False(shown.GetComponent<MeshSubHangar>().m_objSubMeshes[0].activeSelf);
		Assert.True(flame.activeSelf);
		shown.GetComponent<MyChangeMesh>().MeshIndex = 1;   // the second skin, on the shown copy only
		// The original's filter still has no mesh, which shows the skin change touched only the
		// copy.
		Assert.Equal((skins.m_meshList[1], null), (shown.GetComponent<MeshFilter>().mesh, skins.m_meshFilter.mesh));

		// Turning the preview off brings the airplane back and deactivates the holder.
		holder.HangarPreviewOFF();
		Assert.True(airplane.activeSelf);
		Assert.False(holder.gameObject.activeSelf);
	}

	// A top-down orthographic camera: world x and z within ±8.9 and ±5 are on the 1280×720 screen.
	static void TopDownCamera()
	{
		var cam = Make<Camera>("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 10, 0);
		// Rotated 90° about x, it looks straight down from y = 10, so screen up is world +z.
		cam.transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0));
	}

	static NewBullet Bullet(string name)
	{
		// Each bullet carries the Bullet tag and a Collider, which the shield test's collisions
		// rely on.
		var bullet = Make<NewBullet>(name);
		bullet.tag = "Bullet";
		bullet.gameObject.AddComponent<Collider>();
		return bullet;
	}

	[Fact]
	public void NewBullet_FliesStraightOrCurving_UntilOffScreen_ThenIsDestroyed()
	{
		FrameLoop.Reset();
		TopDownCamera();
		// m_Abilities[0] is 1.5. The player's bullet power goes from 10 to 15, and the enemy's
		// stays at 10.
		Make<DataManager>("DataManager").m_Abilities = new[] { 1.5f };
		NewBullet straight = Bullet("Straight"), curving = Bullet("Curving"), enemy = Bullet("Enemy");
		straight.SetBullet(false, Vector3.zero, new Vector3(30, 0, 40), 0f, 1f, 0f, 10f);
		curving.SetBullet(false, Vector3.zero, Vector3.zero, 0.05f, 0.5f, 0.05f, 10f);
		enemy.SetBullet(true, Vector3.zero, new Vector3(0, 180, 0), 0f, 1f, 0f, 10f);
		Assert.Equal(15f, straight.m_dwPower);
		Assert.Equal(10f, enemy.m_dwPower);
		// The straight bullet was given a rotation of (30, 0, 40), yet its local rotation reads
		// identity.
		Assert.True(straight.transform.localRotation == Quaternion.identity);

		var straightPath = new List<Vector3>(); var curvingPath = new List<Vector3>();
		Assert.True(FrameLoop.RunUntil(() =>
		{
			if (straight != null) straightPath.Add(straight.transform.localPosition);
			if (curving != null) curvingPath.Add(curving.transform.localPosition);
			return straight == null && curving == null && enemy == null;
		}, 300));
		// The straight one keeps to +z at 1 a step and is gone once past the top of the screen.
		Assert.All(straightPath, p => Assert.True(p.x == 0f && p.y == 0f));
		// The top edge sits at z = 5, so the last recorded z between 5 and 6 means the bullet goes
		// within one step after crossing it.
		Assert.InRange(straightPath[straightPath.Count - 1].z, 5f, 6f);
		// The curving one turns 18° a step to the right, speeding up, and spirals out.
		Assert.Contains(curvingPath, p => p.x > 1f);
		Assert.Contains(curvingPath, p => p.z < -0.5f);
		Assert.Empty(FrameLoop.Exceptions);
	}

	[Fact]
	public void NewBullet_StopsWhenShootingStops_AndLeavesItsHitParticle()
	{
		FrameLoop.Reset();
		TopDownCamera();
		var manager = Make<NewGameManager>("NewGameManager");
		NewBullet bullet = Bullet("Bullet");
		bullet.m_objParticle = Spawned.Prefab("Hit");
		bullet.SetBullet(true, Vector3.zero, Vector3.zero, 0f, 0.1f, 0f, 1f);
		FrameLoop.Run(5);
		Assert.True(bullet != null);
		// Once NewGameManager stops shooting, the bullet goes within 10 frames and leaves exactly
		// one Hit clone.
		manager.isShootBullet = false;
		Assert.True(FrameLoop.RunUntil(() => bullet == null, 10));
		Assert.Equal(1, Spawned.Count("Hit(Clone)"));
	}

	[Fact]
	public void NewBullet_ScaleBullet_GrowsHoldsAndShrinks_ThenIsDestroyed()
	{
		FrameLoop.Reset();
		var parent = new GameObject("Boss");
		NewBullet bullet = Bullet("Laser");
		bullet.objBullets = new GameObject("Beam");
		bullet.objBullets.transform.parent = bullet.transform;
		bullet.SetScaleBullet(true, parent.transform, new Vector3(2, 2, 2), 0.2f, 4, 5f);
		// The beam is parented to the given transform.
		Assert.Same(parent.transform, bullet.transform.parent);
		Assert.Equal(5f, bullet.m_dwPower);

		var scales = new List<float>();
		Transform beam = bullet.objBullets.transform;
		Assert.True(FrameLoop.RunUntil(() =>
		{
			if (bullet == null) return true;
			if (scales.Count == 0 || scales[scales.Count - 1] != beam.localScale.x) scales.Add(beam.localScale.x);
			return false;
		}, 100));
		// The beam's x scale is 1 until the first frame sets it to 0. It then grows in steps of 2
		// / 4 = 0.5 up to 2 and shrinks the same way back to 0, and after that the bullet is
		// destroyed.
		Assert.Equal(new[] { 1f, 0f, 0.5f, 1f, 1.5f, 2f, 1.5f, 1f, 0.5f, 0f }, scales);
		Assert.True(parent != null);
		// The boss survives its beam and ends with no children.
		Assert.Equal(0, parent.transform.childCount);
	}

	[Fact]
	public void NewBulletSheild_RemovesEnemyBulletsItTouches_AndGoesAfterItsDelay()
	{
		FrameLoop.Reset();
		TopDownCamera();
		var shield = Make<NewBulletSheild>("Shield");
		shield.gameObject.AddComponent<Collider>();
		shield.DestroyDelay = 0.5f;
		NewBullet enemy = Bullet("Enemy"), mine = Bullet("Mine");
		enemy.m_objParticle = Spawned.Prefab("Spark");
		enemy.SetBullet(true, Vector3.zero, Vector3.zero, 0f, 0f, 0f, 1f);
		mine.SetBullet(false, Vector3.zero, Vector3.zero, 0f, 0f, 0f, 1f);
		FrameLoop.Step();
		// After a frame the shield has a Rigidbody, added by the shield itself since the test
		// never adds one.
		Assert.NotNull(shield.GetComponent<Rigidbody>());

		// Only the enemy bullet is removed, with one Spark clone; the player's own bullet survives
		// the touch.
		FrameLoop.Collide(shield.gameObject, enemy.gameObject);
		FrameLoop.Collide(shield.gameObject, mine.gameObject);
		FrameLoop.Step();
		Assert.True(enemy == null);
		Assert.True(mine != null);
		Assert.Equal(1, Spawned.Count("Spark(Clone)"));

		// With DestroyDelay at 0.5, the shield is gone between 0.5 and 0.6 seconds of game time.
		Assert.True(FrameLoop.RunUntil(() => shield == null, 30));
		Assert.InRange(Time.time, 0.5f, 0.6f);
	}

	static NewBossItem Boss(params (GameObject prefab, int rate)[] items)
	{
		// DropItems is a private static field, set to null by reflection so each boss starts
		// without what an earlier one left there.
		typeof(NewBossItem).GetField("DropItems", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		var boss = Make<NewBossItem>("Boss");
		boss.transform.position = new Vector3(3, 0, 4);
		boss.Items = new List<NewBossItem.DropItemInfo>();
		foreach (var item in items) boss.Items.Add(new NewBossItem.DropItemInfo { _objPrefab = item.prefab, DropRate = item.rate });
		return boss;
	}

	static GameObject ItemPrefab(string name)
	{
		var prefab = new GameObject(name);
		// Each item prefab holds an ItemInfo child, whose isShmup flag a drop sets.
		new GameObject("Icon").AddComponent<ItemInfo>().transform.parent = prefab.transform;
		return prefab;
	}

	[Fact]
	public void NewBossItem_DropsMinToMaxLessOneItems_ByDropRate_IntoTheManagersItems()
	{
		FrameLoop.Reset();
		// Seeded, so the 60 drops below draw the same sequence on every run.
		Random.InitState(7);
		var manager = Make<NewGameManager>("NewGameManager");
		GameObject coin = ItemPrefab("Coin"), heart = ItemPrefab("Heart"), never = ItemPrefab("Never");
		NewBossItem boss = Boss((coin, 100), (heart, 50), (never, 0));
		var counts = new HashSet<int>();
		for (int i = 0; i < 60; i++)
		{
			int before = manager.Items == null ? 0 : manager.Items.Count;
			boss.SendMessage("DropStart");
			counts.Add(manager.Items.Count - before);
		}
		// Every one of the 60 drops yielded 1 or 2 items, and never 0 or more.
		Assert.Equal(new HashSet<int> { 1, 2 }, counts);
		int coins = manager.Items.FindAll(i => i.name == "Coin(Clone)").Count;
		int hearts = manager.Items.FindAll(i => i.name == "Heart(Clone)").Count;
		Assert.Equal(manager.Items.Count, coins + hearts);
		// Rates of 100 and 50 give about two coins per heart; the range allows 1.5 to 3 times as
		// many. The rate-0 item never appears.
		Assert.InRange(coins, hearts * 3 / 2, hearts * 3);
		// Every drop is marked isShmup and placed at the boss's position, (3, 0, 4).
		Assert.All(manager.Items, i => Assert.True(i.GetComponentInChildren<ItemInfo>().isShmup && i.transform.position == new Vector3(3, 0, 4)));

		boss.MaxValue = boss.MinValue;
		boss.DropStart();
		// With MaxValue equal to MinValue, the drop adds nothing.
		Assert.Equal(coins + hearts, manager.Items.Count);
	}

	[Fact]
	public void NewBossItem_AnEntryWithoutPrefab_DoesNotStopLaterDrops()
	{
		FrameLoop.Reset();
		Random.InitState(3);
		var manager = Make<NewGameManager>("NewGameManager");
		// The first entry has no prefab; the coin entry after it must still drop.
		NewBossItem boss = Boss((null, 100), (ItemPrefab("Coin"), 100));
		boss.MaxValue = 2;
		for (int i = 0; i < 40; i++) boss.DropStart();
		Assert.InRange(manager.Items == null ? 0 : manager.Items.Count, 10, 30);
	}

	static EffectItem SkillItem(int count)
	{
		var items = Make<ItemManager>("ItemManager");
		// One SpecialSkill item with its count in _value, selected for the stage. The button reads
		// it and spends from it.
		var skill = new EffectItem { _type = eItemType.SpecialSkill, _value = count };
		items.items = new[] { skill };
		items.SelectedItem.Add(skill);
		return skill;
	}

	static SpecialSkillButton SkillButton()
	{
		var go = new GameObject("SkillButton");
		go.AddComponent<UIButton>();
		var button = go.AddComponent<SpecialSkillButton>();
		// A 2-second cool time; the race test's 3-second skill outlasts it.
		button.m_dwCoolTime = 2f;
		button.m_fScaleDelay = 0.1f;
		button.m_vCoolTimeScale = new[] { new Vector3(1.5f, 1.5f, 1), Vector3.one };
		button.m_uiSkillCounter = Make<UILabel>("Count", go);
		button.m_uiCoolTimeLabel = Make<UILabel>("CoolTime", go);
		button.m_uiCoolTimeSlider = Make<UISlider>("Gauge", go);
		button.m_uiTriSprite = Make<UISprite>("Ready", go);
		return button;
	}

	[Fact]
	public void SpecialSkillButton_UsesTheSkillItem_CoolsDown_AndHidesAtZero()
	{
		FrameLoop.Reset();
		EffectItem skill = SkillItem(2);
		var player = Make<NewController>("Player");
		player.m_objSkill = Spawned.Prefab("Shield");
		SpecialSkillButton button = SkillButton();
		FrameLoop.Step();
		Assert.Equal("2", button.m_uiSkillCounter.text);

		// Click returns whether the click reached an enabled button. The first use spends one,
		// spawns one Shield clone and disables the button.
		Assert.True(UICamera.Click(button.gameObject));
		Assert.Equal(1, skill.value);
		Assert.Equal("1", button.m_uiSkillCounter.text);
		Assert.Equal(1, Spawned.Count("Shield(Clone)"));
		Assert.False(button.GetComponent<UIButton>().isEnabled);

		// Partway through the cool time a click is refused. The label shows 2 and the slider sits
		// between 0.7 and 0.8.
		FrameLoop.Run(15);
		Assert.False(UICamera.Click(button.gameObject));
		Assert.Equal(1, skill.value);
		Assert.Equal("2", button.m_uiCoolTimeLabel.text);
		Assert.InRange(button.m_uiCoolTimeSlider.sliderValue, 0.7f, 0.8f);
		Assert.False(button.m_uiTriSprite.gameObject.activeSelf);

		Assert.True(FrameLoop.RunUntil(() => button.GetComponent<UIButton>().isEnabled, 60));
		// The button comes back between 2 and 2.1 seconds, matching m_dwCoolTime, with the ready
		// sprite shown and the cool-time label hidden.
		Assert.InRange(Time.time, 2f, 2.1f);
		Assert.True(button.m_uiTriSprite.gameObject.activeSelf);
		Assert.False(button.m_uiCoolTimeLabel.gameObject.activeSelf);

		Assert.True(UICamera.Click(button.gameObject));
		Assert.Equal(0, skill.value);
		// At zero the button hides itself within a few frames, and the last use still spawned a
		// Shield.
		Assert.True(FrameLoop.RunUntil(() => !button.gameObject.activeSelf, 10));
		Assert.Equal(2, Spawned.Count("Shield(Clone)"));
	}

	static NewRevivalPopup RevivalPopup()
	{
		var go = new GameObject("RevivalPopup");
		go.SetActive(false);
		var popup = go.AddComponent<NewRevivalPopup>();
		popup.strCostComment = "REVIVAL_COST";
		popup.TimerSprite = Make<UISprite>("Timer", go);
		popup.PriceLabel = Make<UILabel>("Price", go);
		return popup;
	}

	[Fact]
	public void NewRevivalPopup_ShowsPriceAndTimer_RevivesForRubies_OrJustHides()
	{
		FrameLoop.Reset();
		var manager = Make<NewGameManager>("NewGameManager");
		manager.m_objPlayer = new GameObject("Player");
		NewRevivalPopup popup = RevivalPopup();
		// Fall deactivates the player and stops shooting; Revival has to undo both.
		void Fall() { manager.m_objPlayer.SetActive(false); manager.isShootBullet = false; }

		CashManager.GameDiamond = 10;
		Fall();
		popup.ShowWithInit(3);
		Assert.True(popup.isEnabled);
		Assert.Equal("Revive for 3 rubies?", popup.PriceLabel.text);
		Assert.Equal(UISprite.Type.Filled, popup.TimerSprite.type);
		FrameLoop.Run(30);
		Assert.InRange(popup.TimerSprite.fillAmount, 0.6f, 0.72f);
		popup.SendMessage("Revival");
		// Revival costs 3 of the 10 rubies, leaving 7. It restores the player and shooting and
		// hides the popup.
		Assert.Equal(7, CashManager.GameDiamond);
		Assert.True(manager.m_objPlayer.activeSelf && manager.isShootBullet);
		Assert.False(popup.isEnabled);

		// Short of rubies: nothing is spent and the player stays down.
		CashManager.GameDiamond = 2;
		Fall();
		popup.ShowWithInit(3);
		popup.SendMessage("Revival");
		Assert.Equal(2, CashManager.GameDiamond);
		Assert.False(manager.m_objPlayer.activeSelf || popup.isEnabled);

		// Untouched, it hides when the timer runs out.
		popup.ShowWithInit(3);
		float shown = Time.time;
		Assert.True(FrameLoop.RunUntil(() => !popup.isEnabled, 200));
		// The timer runs close to 3 seconds before the popup hides, and no rubies are spent.
		Assert.InRange(Time.time - shown, 2.9f, 3.2f);
		Assert.Equal(2, CashManager.GameDiamond);
	}

	[Fact]
	public void NewRevivalPopup_ShownAgainWhileUp_RestartsItsTimer_AtTheSameSpeed()
	{
		FrameLoop.Reset();
		NewRevivalPopup popup = RevivalPopup();
		popup.ShowWithInit(3);
		FrameLoop.Run(45);
		// Shown again with 5 partway through: the price text updates, and the timer runs its full
		// 3 seconds again from here.
		popup.ShowWithInit(5);
		float shown = Time.time;
		Assert.Equal("Revive for 5 rubies?", popup.PriceLabel.text);
		Assert.True(FrameLoop.RunUntil(() => !popup.isEnabled, 200));
		Assert.InRange(Time.time - shown, 2.9f, 3.2f);
	}

	[Fact]
	public void PopLevelUp_ShowsTheLevelAndItsRewards_ThenPaysAndCloses()
	{
		FrameLoop.Reset();
		// The statics are zeroed so each payout can be checked exactly.
		CashManager.GameCoin = CashManager.GameEnchant = CashManager.GameDiamond = 0;
		Make<CashManager>("CashManager");
		var characters = Make<MyCharacterManager>("MyCharacterManager");
		characters.m_CharacterInfo = new CharacterInfo { _level = 5 };
		characters.m_nID = 1;
		var last = new MyCharacterManager.LevelReward { _rewards = new[] {
			new MyCharacterManager.Reward { _type = RewardType.Coin, _value = 100 },
			new MyCharacterManager.Reward { _type = RewardType.Enchant, _value = 3 },
			new MyCharacterManager.Reward { _type = RewardType.Ruby, _value = 2 } } };
		characters.m_LevelReward = new[] { new MyCharacterManager.LevelReward(), new MyCharacterManager.LevelReward(), last };

		GameObject Icon(string name) { var icon = new GameObject(name); Make<UILabel>("Count", icon); return icon; }
		var pop = new GameObject("PopLevelUp");
		pop.SetActive(false);
		var popup = pop.AddComponent<PopLevelUp>();
		popup.m_uiLevelLabel = Make<UILabel>("Level", pop);
		popup.m_objRewardParent = new GameObject("Rewards");
		popup.m_objPopParent = new GameObject("Window");
		popup.m_objLevelMaxGroup = new GameObject("MaxLevel");
		popup.m_objLevelMaxGroup.SetActive(false);
		popup.m_objCharacter = new[] { new GameObject("Pilot0"), new GameObject("Pilot1") };
		// Icons are chosen by reward type: Coin, Enchant, and the last one for any other type,
		// Ruby here.
		popup.m_objRewardPrefabs = new[] { Icon("Coin"), Icon("Enchant"), Icon("Other") };
		popup.m_vHideScale_00 = new Vector3(1.2f, 1.2f, 1); popup.m_vHideScale_01 = Vector3.zero;
		pop.SetActive(true);
		FrameLoop.Step();
		Assert.Equal("5", popup.m_uiLevelLabel.text);
		Assert.False(popup.m_objLevelMaxGroup.activeSelf);
		// m_nID 1 puts a copy of Pilot1 in the window.
		Assert.Equal("Pilot1(Clone)", popup.m_objPopParent.transform.GetChild(0).name);

		// ShowReward(5) lists the third entry's rewards, one icon copy each with its count.
		pop.SendMessage("ShowReward", 5);
		var shown = new List<string>();
		Transform rewards = popup.m_objRewardParent.transform;
		for (int i = 0; i < rewards.childCount; i++) shown.Add(rewards.GetChild(i).name + " " + rewards.GetChild(i).GetComponentInChildren<UILabel>().text);
		Assert.Equal(new[] { "Coin(Clone) 100", "Enchant(Clone) 3", "Other(Clone) 2" }, shown);

		// Escape shrinks the window to m_vHideScale_01 (zero), destroys the popup within 30 frames
		// and pays 100 coins, 3 enchants and 2 rubies.
		Input.PressKey(KeyCode.Escape);
		Assert.True(FrameLoop.RunUntil(() => pop == null, 30));
		Assert.Equal(Vector3.zero, popup.m_objPopParent.transform.localScale);
		Assert.Equal(new[] { 100, 3, 2 }, new[] { CashManager.GameCoin, CashManager.GameEnchant, CashManager.GameDiamond });
	}

	// The pause menu as the scene wires it: the counter's tween tells the button when it is done.
	static PauseButton Pause(bool shmup)
	{
		var button = Make<PauseButton>("PauseButton");
		button.isShmup = shmup;
		button.m_objPause = new GameObject("PauseMenu");
		button.m_objPause.SetActive(false);
		button.m_objCounter = new GameObject("Counter");
		var number = Make<UILabel>("Number", button.m_objCounter);
		var fade = number.gameObject.AddComponent<TweenAlpha>();
		// The counter fades from 0 to 1 and shrinks from 300 to 100. Both tweens wait until the
		// counter is shown.
		fade.from = 0; fade.to = 1; fade.enabled = false;
		var grow = number.gameObject.AddComponent<TweenScale>();
		grow.from = new Vector3(300, 300, 1); grow.to = new Vector3(100, 100, 1); grow.enabled = false;
		// The fade's finish calls CountEnd on the button, which is the step that brings time back.
		fade.eventReceiver = button.gameObject; fade.callWhenFinished = "CountEnd";
		button.m_objCounter.SetActive(false);
		return button;
	}

	[Fact]
	public void PauseButton_StopsTime_AndResumesThroughTheCounter()
	{
		FrameLoop.Reset();
		var manager = Make<NewGameManager>("NewGameManager");
		PauseButton button = Pause(true);
		FrameLoop.Step();

		// GamePause sets timeScale to 0, and Time.time stays put over the next 10 frames.
		button.SendMessage("GamePause");
		Assert.Equal(0f, Time.timeScale);
		Assert.True(button.m_objPause.activeSelf && button.isPause);
		float now = Time.time;
		FrameLoop.Run(10);
		Assert.Equal(now, Time.time);

		// GameResume hides the menu and shows the counter, but time stays stopped until the
		// counter has run.
		button.SendMessage("GameResume");
		Assert.False(button.m_objPause.activeSelf);
		Assert.True(button.m_objCounter.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(FrameLoop.RunUntil(() => Time.timeScale == 1f, 40));
		Assert.False(button.m_objCounter.activeSelf);
		Transform number = button.m_objCounter.transform.GetChild(0);
		// Once the counter is hidden, the label's alpha is 0 and its scale has reached 100.
		Assert.Equal(0f, number.GetComponent<UILabel>().alpha);
		Assert.Equal(new Vector3(100, 100, 1), number.localScale);

		// No pause while the assassin popup is up.
		manager.m_bAssassinePopupOn = true;
		button.SendMessage("GamePause");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(button.m_objPause.activeSelf);
	}

	[Fact]
	public void PauseButton_RacePause_KeepsTheSpeedItHad_AndNotDuringACrash()
	{
		FrameLoop.Reset();
		var race = Make<GameManager>("GameManager");
		PauseButton button = Pause(false);
		FrameLoop.Step();
		// A race crash blocks the pause entirely: no pause flags and no menu.
		Ani_Player.g_bCrash = true;
		button.SendMessage("GamePause");
		Assert.False(race.Pause || button.isPause || button.m_objPause.activeSelf);

		Ani_Player.g_bCrash = false;
		Time.timeScale = 0.5f;
		// This pause comes from FrameLoop.Pause, not from GamePause, and it still opens the race
		// menu.
		FrameLoop.Pause(true);
		Assert.True(race.Pause && button.m_objPause.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		button.SendMessage("GameResume");
		Assert.True(FrameLoop.RunUntil(() => !race.Pause, 40));
		// The race resumes at the 0.5 speed it had before the pause.
		Assert.Equal(0.5f, Time.timeScale);
	}

	[Fact]
	public void PauseButton_Restart_LoadsHomeReady_AtNormalSpeed()
	{
		FrameLoop.Reset();
		StartManager.g_bReady = false;
		var loaded = new List<string>();
		FrameLoop.LevelLoaded += loaded.Add;
		Make<NewGameManager>("NewGameManager");
		PauseButton button = Pause(true);
		FrameLoop.Step();
		button.SendMessage("GamePause");
		button.SendMessage("GameReStart");
		// Sent twice, yet only one Scene_home load happens, with g_bReady set and time at normal
		// speed.
		button.SendMessage("GameReStart");
		FrameLoop.Step();
		Assert.Equal(new[] { "Scene_home" }, loaded);
		Assert.True(StartManager.g_bReady);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void PauseButton_MainMenu_CountsGamesForTheAd_GivesUpOnTheServer_AndGoesHome()
	{
		FrameLoop.Reset();
		server = GameServer.Start(0);
		TestScene.GuestLogin(server, "pause-user");
		SkillItem(3);
		var loaded = new List<string>();
		FrameLoop.LevelLoaded += loaded.Add;
		// One game: pause, GoMainMenu, then wait up to 300 frames for the single home load.
		PauseButton Quit()
		{
			Make<NewGameManager>("NewGameManager");
			PauseButton button = Pause(true);
			FrameLoop.Step();
			button.SendMessage("GamePause");
			button.SendMessage("GoMainMenu");
			Assert.True(FrameLoop.RunUntil(() => loaded.Count > 0, 300));
			Assert.Equal(new[] { "Scene_home" }, loaded);
			loaded.Clear();
			return button;
		}

		// The first two quits only count; the third sets the ad flag, which the ad's end clears.
		PlayerPrefs.SetInt("GameCountForAD_Tan", 0);
		Quit();
		Quit();
		Assert.Equal(2, PlayerPrefs.GetInt("GameCountForAD_Tan", 0));
		Quit();
		Assert.Equal(0, PlayerPrefs.GetInt("GameCountForAD_Tan", -1));
		Assert.Equal(0, PlayerPrefs.GetInt("ShowAdMob_Tan", -1));
		Assert.Equal(1f, Time.timeScale);

		// A pending rewarded ad is shown before leaving, and only once.
		Advertisement.Initialize("test", true);
		Advertisement.TestAdReady = true;
		Advertisement.TestAdResult = ShowResult.Finished;
		PlayerPrefs.SetInt("ShowRAD", 1);
		Quit();
		Quit();
		Assert.Single(Advertisement.Shown);
		Assert.Equal(0, PlayerPrefs.GetInt("ShowRAD", -1));
		// The selected skill item's count of 3 reaches the server's Items[4].
		Assert.Equal(3, server.Record("pause-user").Items[4]);
		Assert.Empty(FrameLoop.Exceptions);
	}

	static NewResultManager.RandomRewardInfo Rewards(params NewResultManager.ResultRewardInfo[] rewards)
	{
		// Every table has a MaxRate of 10.
		return new NewResultManager.RandomRewardInfo { RandomRewards = new List<NewResultManager.ResultRewardInfo>(rewards), MaxRate = 10 };
	}

	static NewResultManager.ResultRewardInfo Reward(NewResultManager.eResultReward type, int rate, int min, int max, int interval)
	{
		// SpriteName and ResultFormat come from the type's name. Gold, for example, gives
		// "reward_Gold" and "RESULT_GOLD".
		return new NewResultManager.ResultRewardInfo { RewardType = type, Rate = rate, MinValue = min, MaxValue = max, Interval = interval,
			SpriteName = "reward_" + type, ResultFormat = "RESULT_" + type.ToString().ToUpper() };
	}

	// The shmup clear screen as its prefab holds it, after a stage played on the given manager.
	static NewResultManager ResultScreen(NewGameManager stage)
	{
		// rndValue and _selectIndex are static, and they are cleared so an earlier screen's draw
		// does not carry over.
		NewResultManager.rndValue = null;
		NewResultManager._selectIndex = 0;
		var go = new GameObject("Result");
		go.SetActive(false);
		var result = go.AddComponent<NewResultManager>();
		UIButton Button(string name) { var b = Make<UIButton>(name, go); b.gameObject.AddComponent<UISprite>(); return b; }
		result._ButtonOK = Button("OK");
		result._ButtonRandItem = Button("Draw");
		result._LevelSprite = Make<UISprite>("Stars", go);
		result._RandomSprite = Make<UISprite>("DrawnIcon", go);
		result._RewardSprite = Make<UISprite>("RewardIcon", go);
		// These nine labels are public fields set by name through reflection, each to a UILabel
		// named after its field.
		foreach (string label in new[] { "_MapNameLabel", "_GoldLabel", "_HeartLabel", "_ScoreLabel", "_DefaultRewardLabel",
			"_RewardCountLabel", "_RewardResultLabel", "_RandomCountLabel", "_RandomResultLabel" })
			typeof(NewResultManager).GetField(label).SetValue(result, Make<UILabel>(label, go));
		result._objHighScore = new GameObject("HighScore");
		result._objHighScore.SetActive(false);
		result._objReadyEffect = new GameObject("Ready");
		result._objRandItem = new GameObject("Drawn");
		result._objRandItem.transform.parent = go.transform;
		Make<TweenScale>("Pop", result._objRandItem).enabled = false;
		result._objRandItem.SetActive(false);
		result._RandomBlink = Make<MySpriteAnimation>("Blink", go);
		// Gold with a MinValue of 1, a MaxValue of 5 and an Interval of 10. The asserts expect 10,
		// 20, 30 or 40, so a draw never reaches 50.
		result.MidBossReward = Rewards(Reward(NewResultManager.eResultReward.Gold, 100, 1, 5, 10));
		result.FinalBossReward = Rewards(Reward(NewResultManager.eResultReward.Ruby, 100, 3, 4, 1));
		return result;
	}

	// The game scene's manager (without a MapManager, its map is one of its own).
	static NewGameManager Stage(eTanStageType type)
	{
		var stage = Make<NewGameManager>("NewGameManager");
		stage.m_eStageType = type;
		stage.m_nScore = 12345; stage.m_nGold = 500; stage.m_nHeartBonus = 50;
		// ??= keeps a MapInfo the manager already holds and adds this one only when it has none.
		stage.m_MapInfo ??= new MapInfo { HighScore = 1000, EnchantCount = 2, PlayCount = 4 };
		var heart = new GameObject("Heart");
		heart.AddComponent<TweenTransform>().enabled = false;
		var lost = new GameObject("LostHeart");
		lost.SetActive(false);
		// Two revival hearts; the result screen hides the first.
		stage.m_objRevivalSprite = new[] { heart, lost };
		return stage;
	}

	[Fact]
	public void NewResultManager_CountsUp_DrawsAReward_AndPaysOutOnTheServersReply()
	{
		FrameLoop.Reset();
		server = GameServer.Start(0);
		UserRecord record = server.Record("result-user");
		(record.Enchant, record.Dice, record.ShmupMaps[3], record.Day) = (25, 7, 4, System.DateTime.Now.ToString("yyMMdd"));
		PlayerPrefs.SetInt("MapHighScore_0", 800);   // bests kept on the device
		PlayerPrefs.SetInt("MapHighScore_3", 5000);
		var maps = Make<MapManager>("MapManager");
		for (int i = 0; i < 4; i++)
			maps.m_SpecialMaps.Add(new SpecialMapInfo { LimitCount = 9, EnchantCount = 2 });
		TestScene.GuestLogin(server, "result-user");
		var info = Make<TanMapInfoPopup>("TanMapInfo");
		// Title and remain share one label; only StartGame matters here.
		info.m_uiTitle = info.m_uiRemain = Make<UILabel>("Label", info.gameObject);
		Make<MainMenu>("MainMenu").m_strGameScene = "Scene_game";
		// Choosing special map 3 and starting it spends the play and loads Scene_game.
		info.ShowWithInit(3, null);
		info.StartGame();
		Assert.True(FrameLoop.RunUntil(() => Application.loadedLevelName == "Scene_game"));
		Make<CashManager>("CashManager");
		Make<DataManager>("DataManager");
		EffectItem skill = SkillItem(4);
		// Two stars saved for map 3 give the "Tan_stars_02" sprite.
		PlayerPrefs.SetInt("shmup_star_3", 2);
		PlayerPrefs.SetInt("GameCountForAD_Tan", 1);
		int coins = CashManager.GameCoin;
		NewGameManager stage = Stage(eTanStageType.StageType_Default);
		NewResultManager result = ResultScreen(stage);
		result.gameObject.SetActive(true);
		FrameLoop.Step();
		// Both buttons start disabled, and only the draw button is enabled once the count-up ends.
		Assert.False(result._ButtonRandItem.isEnabled || result._ButtonOK.isEnabled);
		Assert.True(FrameLoop.RunUntil(() => result._ButtonRandItem.isEnabled, 60));
		Assert.Equal(("Frozen Canyon (pilot B)", "12,345", "500", "2"), (result._MapNameLabel.text, result._ScoreLabel.text, result._GoldLabel.text, result._DefaultRewardLabel.text));
		Assert.Equal("Tan_stars_02", result._LevelSprite.spriteName);
		// 12345 beats the stored best of 5000, so the high-score mark shows.
		Assert.True(result._objHighScore.activeSelf);
		Assert.False(stage.m_objRevivalSprite[0].activeSelf);
		Assert.Equal("50", result._HeartLabel.text);
		Assert.False(result._ButtonOK.isEnabled);
		Assert.Equal(result._ButtonRandItem.defaultColor, result._ButtonRandItem.GetComponent<UISprite>().color);
		// Nothing is paid before the draw.
		Assert.Equal(coins, CashManager.GameCoin);

		result.SendMessage("ShowRandItem");
		Assert.True(FrameLoop.RunUntil(() => result._ButtonOK.isEnabled, 300));
		int drawn = int.Parse(result._RandomCountLabel.text);
		Assert.Contains(drawn, new[] { 10, 20, 30, 40 });
		Assert.Equal(drawn + " gold won!", result._RandomResultLabel.text);
		Assert.Equal("reward_Gold", result._RewardSprite.spriteName);
		Assert.True(result._objRandItem.activeSelf);
		Assert.False(result._objReadyEffect.activeSelf || result._RandomBlink.gameObject.activeSelf);
		// Coins grow by the 500 gold, the 50 heart bonus and the drawn gold.
		Assert.Equal(coins + 500 + 50 + drawn, CashManager.GameCoin);
		// Enchant goes to 25 + 2 = 27. With 5 of 9 plays now used, 4 remain.
		Assert.Equal((27, 4), (CashManager.GameEnchant, maps.m_SpecialMaps[3].getRemainCount));
		Assert.Equal(((uint)CashManager.GameCoin, 27, (ushort)7, (ushort)5, 1, (ushort)4), (record.Gold, record.Enchant, record.Dice, record.ShmupMaps[3], record.DayShmup, record.Items[4]));
		// The ad counter goes from 1 to 2.
		Assert.Equal(2, PlayerPrefs.GetInt("GameCountForAD_Tan", 0));
		// Only map 3's best changes, to 12345; map 0 keeps 800.
		Assert.Equal((800, 12345), (PlayerPrefs.GetInt("MapHighScore_0"), PlayerPrefs.GetInt("MapHighScore_3")));

		var loaded = new List<string>();
		FrameLoop.LevelLoaded += loaded.Add;
		Input.PressKey(KeyCode.Escape);
		FrameLoop.Run(2);
		Assert.Equal(new[] { "Scene_home" }, loaded);
		Assert.Empty(FrameLoop.Exceptions);
	}

	[Fact]
	public void NewResultManager_AFinalBossResult_DrawsFromTheFinalBossTable_AfterAMidBossOne()
	{
		FrameLoop.Reset();
		NewResultManager Show(eTanStageType type)
		{
			int[] table = NewResultManager.rndValue;   // what the last result screen left
			NewGameManager stage = Stage(type);
			NewResultManager result = ResultScreen(stage);
			NewResultManager.rndValue = table;
			// In the mid-boss table gold has rate 0 and dice rate 100, so every slot draws index
			// 1. The final-boss table holds only ruby, at index 0.
			result.MidBossReward = Rewards(Reward(NewResultManager.eResultReward.Gold, 0, 1, 2, 10), Reward(NewResultManager.eResultReward.Dice, 100, 1, 2, 1));
			result.FinalBossReward = Rewards(Reward(NewResultManager.eResultReward.Ruby, 100, 3, 4, 1));
			result.gameObject.SetActive(true);
			FrameLoop.Step();
			Assert.True(FrameLoop.RunUntil(() => result._ButtonRandItem.isEnabled, 60));
			return result;
		}
		NewResultManager.rndValue = null;
		NewResultManager mid = Show(eTanStageType.StageType_Default);
		// Every slot of the mid-boss draw holds index 1.
		Assert.Equal(new[] { 1 }, new HashSet<int>(NewResultManager.rndValue));
		Object.Destroy(mid.gameObject);
		Object.Destroy(NewGameManager.Instance.gameObject);
		FrameLoop.Step();

		Show(eTanStageType.StageType_Boss);
		// The boss result replaces the old table; every slot now holds 0.
		Assert.Equal(new[] { 0 }, new HashSet<int>(NewResultManager.rndValue));
		Assert.Empty(FrameLoop.Exceptions);
	}

	[Fact]
	public void NewResultManager_AFailedServerReply_StillRevealsTheRewardAndLetsThePlayerLeave()
	{
		FrameLoop.Reset();
		server = GameServer.Start(0);
		TestScene.GuestLogin(server, "refused-user");
		Make<CashManager>("CashManager");
		Make<DataManager>("DataManager");
		// The server refuses the results. The screen still reveals the draw and enables OK, and
		// the server's gold stays unchanged.
		server.Settings.RefuseShmupResults = true;
		uint gold = server.Record("refused-user").Gold;
		NewResultManager result = ResultScreen(Stage(eTanStageType.StageType_Default));
		result.gameObject.SetActive(true);
		FrameLoop.Step();
		Assert.True(FrameLoop.RunUntil(() => result._ButtonRandItem.isEnabled, 60));
		result.SendMessage("ShowRandItem");
		Assert.True(FrameLoop.RunUntil(() => result._ButtonOK.isEnabled, 300));
		Assert.True(result._objRandItem.activeSelf);
		Assert.Equal(gold, server.Record("refused-user").Gold);
	}

	[Fact]
	public void NewResultManager_PaysOutAPartThenACard_AndTheServerKeepsBoth()
	{
		FrameLoop.Reset();
		server = GameServer.Start(0);
		TestScene.GuestLogin(server, "parts-user");
		Make<CashManager>("CashManager");
		// The four card counts are zeroed so the drawn card is the only one.
		CashManager.RandomCardA = CashManager.BodyCardA = CashManager.WingCardA = CashManager.OptionCardA = 0;
		var data = Make<DataManager>("DataManager");
		for (int i = 0; i < 5; i++) { data.AllEquipments.Add(new BaseEquipCategory()); data.MyEquipInventory.Add(new BaseEquipCategory()); }
		for (int n = 0; n < 4; n++)   // parts 01..04 at list positions 0..3
			data.AllEquipments[4].Equipments.Add(new BaseEquipment { _ID = "SPART0" + (n + 1) + "A", _ITEMCODE = 901 + n, _Name = "PART_" + n, _SpecialFlag = n == 2 ? 0 : 1 });
		var part = Reward(NewResultManager.eResultReward.SpecialParts, 100, 1, 2, 1);
		// "{0:00}" turns the third part into "part_03".
		part.SpriteName = "part_{0:00}";
		part.ResultFormat = "{0}";
		var card = Reward(NewResultManager.eResultReward.AdvanceCard, 100, 1, 2, 1);
		card.DetailName = new[] { "CARD_A0", "CARD_A1", "CARD_A2", "CARD_A3" };
		card.ResultFormat = "{0}";

		NewResultManager Play(eTanStageType type)
		{
			NewResultManager result = ResultScreen(Stage(type));
			result.MidBossReward = Rewards(part);
			result.FinalBossReward = Rewards(card);
			result.gameObject.SetActive(true);
			FrameLoop.Step();
			Assert.True(FrameLoop.RunUntil(() => result._ButtonRandItem.isEnabled, 60));
			result.SendMessage("ShowRandItem");
			Assert.True(FrameLoop.RunUntil(() => result._ButtonOK.isEnabled, 300));
			return result;
		}
		NewResultManager first = Play(eTanStageType.StageType_Default);
		Assert.Equal("part_03", first._RewardSprite.spriteName);
		Assert.Equal(("PART_2", "PART_2"), (first._RandomResultLabel.text, first._RewardResultLabel.text));
		Assert.Equal(new[] { "903" }, data.MyEquipInventory[4].Equipments.ConvertAll(e => e.GetItemCode()));
		// The server's inventory slot 3 holds the same 903 the client added.
		Assert.Equal("903", server.Record("parts-user").Inven[3]);
		Object.Destroy(first.gameObject);
		Object.Destroy(NewGameManager.Instance.gameObject);
		FrameLoop.Step();

		NewResultManager second = Play(eTanStageType.StageType_Boss);
		// The drawn card's position is read back from its label text and matched to CashManager
		// card slot 4 + drawn.
		int drawn = System.Array.IndexOf(card.DetailName, second._RewardResultLabel.text);
		Assert.InRange(drawn, 0, 3);
		Assert.Equal(1, CashManager.Instance.GetCardCount(4 + drawn));
		// The server keeps a card list equal to the client's full count.
		Assert.Equal(CashManager.Instance.GetAllCardCount(), server.Record("parts-user").Cards);
		Assert.Empty(FrameLoop.Exceptions);
	}

	[Fact]
	public void SpecialSkillButton_InARace_PlaysTheSkill_OnlyWhenNoCrashAndNoSkillIsPlaying()
	{
		FrameLoop.Reset();
		Ani_Player.g_bCrash = false;
		EffectItem skill = SkillItem(2);
		Make<GameManager>("GameManager");
		Make<Controller>("Controller");
		var player = Make<Ani_Player>("Player");
		player.m_dwSkillTime = 3f;
		SpecialSkillButton button = SkillButton();
		FrameLoop.Step();

		// During a crash a click spends nothing.
		Ani_Player.g_bCrash = true;
		UICamera.Click(button.gameObject);
		Assert.Equal(2, skill.value);
		Ani_Player.g_bCrash = false;

		UICamera.Click(button.gameObject);
		Assert.Equal(1, skill.value);
		// The skill plays for m_dwSkillTime, 3 seconds, which outlasts the 2-second cool time. The
		// click after the button comes back spends nothing while the skill still plays.
		Assert.True(player.GetSpecialSkillState());
		Assert.True(FrameLoop.RunUntil(() => button.GetComponent<UIButton>().isEnabled, 90));
		UICamera.Click(button.gameObject);
		Assert.Equal(1, skill.value);

		Assert.True(FrameLoop.RunUntil(() => !player.GetSpecialSkillState(), 60));
		// Once the skill has ended a click spends the last one, and the button hides.
		UICamera.Click(button.gameObject);
		Assert.Equal(0, skill.value);
		Assert.True(FrameLoop.RunUntil(() => !button.gameObject.activeSelf, 10));
	}
}

// The prefabs, cells and indexed arrays the game's scene would hold, shaped as the game's code reads them (named children, components, sizes); blank art.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Prefabs
{
	const float PAGE = PW_Page.PAGE_SIZE;

	// References the scene leaves empty on purpose (the code tests them for null): AfterFill clears them again.
	static readonly System.Collections.Generic.List<(Object owner, string field)> keepNull = new System.Collections.Generic.List<(Object, string)>();

	public static void Build(Scene s)
	{
		keepNull.Clear();
		global::Game game = s.Get<global::Game>();
		game.ecran = Page();
		game.backscreenList = new Sprite[(int)PW_Page.BACKSCREEN_TYPE.COUNT];
		game.blocList = new Object[(int)PW_Bloc.TYPE.COUNT];

		AudioInterface audio = s.Get<AudioInterface>();
		audio.audioClipList = new AudioClip[(int)AUDIO_TYPE.COUNT];
		audio.musicMenuClipList = new AudioClip[1];
		audio.musicGameClipList = new AudioClip[1];

		Players(s);

		YoutubeInterface youtube = s.Get<YoutubeInterface>();
		youtube.youtubePrefab = Scene.Prefab("YoutubePlayback", typeof(HighQualityPlayback)).GetComponent<HighQualityPlayback>();
		youtube.dialogChoosePlayer = s.Get<PlayerInterface>().choosePlayerDialog;

		States(s);
		Store(s);
		UnlockDialog(s);
		UnlockAutoDialog(s);
		BuildFromPhoto(s);
		HelpVideo(s);
		PushBanner(s);
	}

	/// <summary>Clears the references that must stay empty, after the placeholders were given (Scene.Build calls it after Placeholders.Fill).</summary>
	public static void AfterFill()
	{
		foreach (var (owner, field) in keepNull)
			owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(owner, null);
	}

	// ---- shapes ----

	static GameObject C(GameObject parent, string name, params Type[] components) => Scene.Child(parent, name, components);
	static GameObject Off(GameObject g) { g.SetActive(false); return g; }
	static Text Txt(GameObject parent, string name) => C(parent, name, typeof(Text)).GetComponent<Text>();
	static Image Img(GameObject parent, string name) => C(parent, name, typeof(Image)).GetComponent<Image>();
	static RectTransform Rect(GameObject parent, string name) => (RectTransform)C(parent, name).transform;
	/// <summary>An object with an Image and a Text child, as the heart and publish buttons.</summary>
	static GameObject Labelled(GameObject parent, string name) { GameObject g = C(parent, name, typeof(Image), typeof(Button)); Txt(g, "Text"); return g; }
	/// <summary>A panel of stars Star0..n-1, each with its ImageFull.</summary>
	static GameObject Stars(GameObject parent, string name, int n)
	{
		GameObject g = C(parent, name);
		for (int i = 0; i < n; i++) { GameObject star = C(g, "Star" + i, typeof(Image)); Img(star, "ImageFull"); }
		return g;
	}
	/// <summary>A button whose onClick calls the method as the scene's wiring would (the method may be private).</summary>
	static GameObject Wire(GameObject g, Component target, string method, params object[] args)
	{
		Button b = g.GetComponent<Button>() ?? g.AddComponent<Button>();
		MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args.Select(a => a.GetType()).ToArray(), null);
		b.onClick.AddListener(() => m.Invoke(target, args));
		return g;
	}

	/// <summary>The page: a box collider tagged "page", the screen quad Ecran with its renderer, the four border blocks, the edit and close buttons.</summary>
	static GameObject Page()
	{
		GameObject g = Scene.Prefab("Ecran", typeof(BoxCollider));
		g.tag = "page";
		g.GetComponent<BoxCollider>().size = new Vector3(PAGE, PAGE, 1f);
		C(g, "Ecran", typeof(MeshFilter), typeof(MeshRenderer)).transform.localScale = new Vector3(PAGE, PAGE, 1f);
		Block(g, "Block_Top", new Vector2(0, PAGE / 2), new Vector2(PAGE, 2));
		Block(g, "Block_Right", new Vector2(PAGE / 2, 0), new Vector2(2, PAGE));
		Block(g, "Block_Bottom", new Vector2(0, -PAGE / 2), new Vector2(PAGE, 2));
		Block(g, "Block_Left", new Vector2(-PAGE / 2, 0), new Vector2(2, PAGE));
		Off(C(g, "edit", typeof(BoxCollider))).transform.localPosition = new Vector3(PAGE / 2 - 10, PAGE / 2 - 10, -1);
		C(g, "close", typeof(BoxCollider)).transform.localPosition = new Vector3(-PAGE / 2 + 10, PAGE / 2 - 10, -1);
		foreach (string b in new[] { "edit", "close" }) g.transform.Find(b).GetComponent<BoxCollider>().size = new Vector3(15, 15, 1);
		return g;
	}

	static void Block(GameObject page, string name, Vector2 position, Vector2 size)
	{
		GameObject b = C(page, name, typeof(BoxCollider2D));
		b.transform.localPosition = position;
		b.GetComponent<BoxCollider2D>().size = size;
	}

	// ---- characters ----

	static void Players(Scene s)
	{
		PlayerInterface pi = s.Get<PlayerInterface>();
		PLAYER_TYPE[] types = Enumerable.Range(0, (int)PLAYER_TYPE.COUNT).Select(i => (PLAYER_TYPE)i).Append(PLAYER_TYPE.NOEL).ToArray();
		pi.playerPrefabs = types.Select(t => (Object)Player(t)).ToArray();
		pi.powers = Enumerable.Range(0, (int)POWER_TYPE.COUNT).Select(i => new PowerDef { power = (POWER_TYPE)i, actionnable = Actionnable((POWER_TYPE)i), icon = Blank.Sprite("power_" + (POWER_TYPE)i) }).ToArray();
		pi.gameObject_Shield = Scene.Prefab("Shield", typeof(CircleCollider2D));
		GameObject fire = Scene.Prefab("FireBallBlue", typeof(FireBall), typeof(CircleCollider2D));
		fire.GetComponent<CircleCollider2D>().isTrigger = true;
		fire.GetComponent<FireBall>().ball = C(fire, "ball", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		pi.prefab_FireBallBlue = fire.GetComponent<FireBall>();
		GameObject blue = Scene.Prefab("BlueElement", typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider2D), typeof(ShapeAction));
		blue.GetComponent<ShapeAction>().shape = new PW_Shape(PW_Shape.SHAPE_TYPE.BLUE);
		pi.gameObject_BlueElement = blue;

		GameObject dialog = ChoosePlayerDialog(s, (GameObject)pi.playerPrefabs[0]);
		pi.choosePlayerDialog = dialog;
		s.Get<GameFlowService>().access_ChoosePlayer = dialog.GetComponent<Access_ChoosePlayer>();
	}

	// Powers with a button: the ones PlayerControlMario.PowerAction runs.
	static bool Actionnable(POWER_TYPE p) => new[] { POWER_TYPE.ADD_BLUE, POWER_TYPE.DOUBLE_ME, POWER_TYPE.BLACKER, POWER_TYPE.CHANGE_SIZE, POWER_TYPE.GRAVITY_CHANGE,
		POWER_TYPE.FPS_VIEW, POWER_TYPE.SHIELD, POWER_TYPE.FIRE_BLUE, POWER_TYPE.FIRE_RED }.Contains(p);

	/// <summary>A character: PlayerControlMario with its type, a Rigidbody2D and a circle collider, its model (Animation, skinned renderer, skin parts), speech bubble and MoveButton.</summary>
	static GameObject Player(PLAYER_TYPE type)
	{
		GameObject g = Scene.Prefab("Player_" + type, typeof(PlayerControlMario), typeof(Rigidbody2D), typeof(CircleCollider2D));
		g.transform.localScale = Vector3.one * 8f;
		g.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
		PlayerControlMario p = g.GetComponent<PlayerControlMario>();
		p.type = type;
		p.typeStr = type.ToString();
		p.name = type.ToString();
		// Each character after the first has the power of the same rank (DOG: BIG_JUMP, ... DINO3D: FLY); STICKMAN and NOEL have none.
		p.playerPower = type > PLAYER_TYPE.STICKMAN && type < PLAYER_TYPE.COUNT ? (POWER_TYPE)(type - 1) : POWER_TYPE.NONE;
		p.title = p.playerPower == POWER_TYPE.NONE ? string.Empty : p.playerPower.ToString();
		p.icon = Blank.Sprite("icon_" + type);
		// NOEL shows only in its season (PlayerInterface turns it into STICKMAN then).
		p.scope = type == PLAYER_TYPE.NOEL ? PLAYER_SCOPE.PERIOD_CHRISTMAS : PLAYER_SCOPE.ALL;
		GameObject model = C(g, "model", typeof(Animation));
		C(model, "mesh", typeof(SkinnedMeshRenderer));
		p.model = model.transform;
		p.skins = new[] { Skin(type, "HEAD", model, 3), Skin(type, "BODY", model, 2) };
		GameObject bulle = Off(C(g, "bulle"));
		p.bulle = bulle;
		p.bulleExit = C(bulle, "exit");
		p.bulleKillBlue = C(bulle, "killBlue");
		p.bulleTextMesh = C(bulle, "text", typeof(TextMesh)).GetComponent<TextMesh>();
		Off(C(g, "MoveButton", typeof(BoxCollider)));
		return g;
	}

	/// <summary>A skin of OBJECT mode: one part of the model per set, the first one shown.</summary>
	static Skin Skin(PLAYER_TYPE type, string name, GameObject model, int sets)
	{
		Skin skin = new Skin(type) { mode = SKIN_MODE.OBJECT, sets = new SkinSet[sets] };
		typeof(Skin).GetField("name", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(skin, name);
		for (int i = 0; i < sets; i++)
		{
			GameObject part = C(model, name + i);
			part.SetActive(i == 0);
			skin.sets[i] = new SkinSet { sprite_menu = Blank.Sprite("skin_" + type + name + i), gameObjectToActive = part };
		}
		return skin;
	}

	/// <summary>The choose-player dialog (inactive): list page with its container and cell prefab, detail page with the skin, power and full-version buttons.</summary>
	static GameObject ChoosePlayerDialog(Scene s, GameObject firstPlayer)
	{
		GameObject g = Off(C(s.canvas, "ChoosePlayerDialog", typeof(Access_ChoosePlayer)));
		Access_ChoosePlayer a = g.GetComponent<Access_ChoosePlayer>();
		a.dialog_PageList = C(g, "PageList");
		a.dialog_choosePlayer = C(a.dialog_PageList, "Players").transform;
		a.dialog_PageDetail = Off(C(g, "PageDetail"));
		a.destSelectedPlayer = Rect(a.dialog_PageDetail, "SelectedPlayer");
		a.destScore = Rect(a.dialog_PageDetail, "Score");
		a.text_name = Txt(a.dialog_PageDetail, "Name");
		a.text_title = Txt(a.dialog_PageDetail, "Title");
		a.buttonSkins = new[]
		{
			ButtonSkin(a.dialog_PageDetail, "ButtonSkin0", Access_ButtonSkin.MODE.SKIN, 0.2f),
			ButtonSkin(a.dialog_PageDetail, "ButtonSkin1", Access_ButtonSkin.MODE.SKIN, 0.4f),
			ButtonSkin(a.dialog_PageDetail, "ButtonSkin2", Access_ButtonSkin.MODE.SKIN, 0.6f),
			ButtonSkin(a.dialog_PageDetail, "ButtonPower", Access_ButtonSkin.MODE.POWER, 0.8f),
			ButtonSkin(a.dialog_PageDetail, "ButtonFull", Access_ButtonSkin.MODE.FULL, 1f),
		};
		a.prefabChoosePlayer = SelectPlayerCell(firstPlayer);
		return g;
	}

	/// <summary>A skin button: container with main button, choice, coins with their price Text, and a drop-down panel of choices (each in its own parent).</summary>
	static Access_ButtonSkin ButtonSkin(GameObject parent, string name, Access_ButtonSkin.MODE mode, float unlockValue)
	{
		GameObject g = C(parent, name, typeof(Access_ButtonSkin));
		Access_ButtonSkin b = g.GetComponent<Access_ButtonSkin>();
		b.mode = mode;
		b.unlockValue = unlockValue;
		GameObject c = b.gameObject_container = C(g, "container");
		b.imageMainButton = Wire(C(c, name + "_Main", typeof(Image)), b, "OnClick_ButtonSkin").GetComponent<Image>();
		b.imageMainChoice = Img(c, "MainChoice");
		b.textSkinName = Txt(c, "SkinName");
		b.gameObject_new = C(c, "new");
		b.gameObject_locked = C(c, "locked");
		GameObject panel = b.panel = C(c, "panel", typeof(Image));
		b.imagePanel = panel.GetComponent<Image>();
		b.imagePanelTriangle = Img(panel, "triangle");
		b.text_unlockPrice = Txt(panel, "price");
		b.text_unlockPowerTitle = Txt(panel, "powerTitle");
		b.text_unlockPowerDesc = Txt(panel, "powerDesc");
		// The power's panel button: unlocks the power (or closes the panel once it is unlocked).
		b.textUnlock = Txt(mode == Access_ButtonSkin.MODE.POWER ? Wire(C(panel, name + "_Unlock", typeof(Image)), b, "OnClick_ButtonSkin", 0) : c, "Unlock");
		int choices = mode == Access_ButtonSkin.MODE.SKIN ? 3 : 0;
		b.imageChoices = Enumerable.Range(0, choices).Select(i => Img(Wire(C(panel, name + "_Choice" + i), b, "OnClick_ButtonSkin", i), "Image")).ToArray();
		int coins = mode == Access_ButtonSkin.MODE.SKIN ? choices - 1 : mode == Access_ButtonSkin.MODE.POWER ? 1 : 0;
		// Coins stay outside the panel: their price is read while the panel is closed.
		b.imageCoins = Enumerable.Range(0, coins).Select(i => { GameObject coin = C(c, "Coin" + i); Txt(coin, "Price"); return coin; }).ToArray();
		return b;
	}

	/// <summary>The cell of the character list: background, character image (the model goes under it), name, title, lock, score stars, coin with price, star.</summary>
	static GameObject SelectPlayerCell(GameObject firstPlayer)
	{
		GameObject g = Scene.Prefab("ChoosePlayerCell", typeof(Image), typeof(Button), typeof(Access_SelectPlayer));
		Access_SelectPlayer a = g.GetComponent<Access_SelectPlayer>();
		a.image_fond = g.GetComponent<Image>();
		a.image_player = Img(g, "Player");
		a.text_name = Txt(g, "Name");
		a.text_title = Txt(g, "Title");
		a.gameObject_locked = C(g, "Locked");
		a.gameObject_score = C(g, "Score");
		a.image_starEmpty = Enumerable.Range(0, 5).Select(i => Img(a.gameObject_score, "StarEmpty" + i)).ToArray();
		a.image_starFull = Enumerable.Range(0, 5).Select(i => Img(a.gameObject_score, "StarFull" + i)).ToArray();
		a.gameObject_coin = C(g, "Coin");
		a.text_coin = Txt(a.gameObject_coin, "Price");
		a.gameObject_star = C(g, "Star");
		a.color_selected = new Color(1f, 0.8f, 0.2f);
		a.color_locked = Color.grey;
		a.playerControlMario = firstPlayer.GetComponent<PlayerControlMario>();
		keepNull.Add((a, nameof(a.gameObject_model3D)));
		return g;
	}

	// ---- store ----

	/// <summary>The purchase page (inactive): one offer per product, each with its title, price and a button buying its product
	/// (GameFlowService.OnClick_Purchase with the offer's IapProductDescriptor); the video offer, restore, close and promo icon.
	/// The promo dialog: its texts, the discount price on its buy button, the no button closing it.</summary>
	static void Store(Scene s)
	{
		IAPInterface iap = s.Get<IAPInterface>();
		GameFlowService flow = s.Get<GameFlowService>();
		GameObject page = iap.gameObject_PurchaseDialog = Off(C(s.canvas, "PurchaseDialog"));
		iap.gameObject_SilverVersion = Offer(page, flow, "SilverVersion", IapProduct.SILVER_VERSION, out iap.text_TitleSilverVersion, out iap.text_PriceSilverVersion);
		iap.gameObject_GoldVersion = Offer(page, flow, "GoldVersion", IapProduct.GOLD_VERSION, out iap.text_TitleGoldVersion, out iap.text_PriceGoldVersion);
		Offer(page, flow, "Diamonds400", IapProduct.DIAMONDS_400, out iap.text_TitleDiamonds_400, out iap.text_PriceDiamonds_400);
		Offer(page, flow, "Diamonds1000", IapProduct.DIAMONDS_1000, out iap.text_TitleDiamonds_1000, out iap.text_PriceDiamonds_1000);
		Offer(page, flow, "Diamonds2000", IapProduct.DIAMONDS_2000, out iap.text_TitleDiamonds_2000, out iap.text_PriceDiamonds_2000);
		iap.gameObject_Video = Offer(page, flow, "Video", IapProduct.VIDEO, out _, out _);
		iap.gameObject_Restore = Wire(C(page, "Restore", typeof(Image)), iap, "OnClickRestore");
		C(page, "Close", typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(() => page.SetActive(false));
		iap.gameObject_PromoIcon = C(page, "PromoIcon");
		iap.text_PromoIcon = Txt(iap.gameObject_PromoIcon, "Text");
		GameObject promo = iap.gameObject_PromoDialog = C(s.canvas, "PromoDialog");
		iap.text_PromoDesc = Txt(promo, "Desc");
		iap.text_PromoDescLimit = Txt(promo, "Limit");
		iap.text_PromoPrice = Txt(Wire(C(promo, "Buy", typeof(Image)), iap, "OnClick_PromoDialogBuy"), "Price");
		GameObject no = C(promo, "No", typeof(Image), typeof(Button));
		no.GetComponent<Button>().onClick.AddListener(() => promo.SetActive(false));
		iap.text_PromoNo = Txt(no, "Text");
		iap.gameObject_PromoRestore = C(promo, "PromoRestore");
	}

	static GameObject Offer(GameObject page, GameFlowService flow, string name, IapProduct product, out Text title, out Text price)
	{
		GameObject g = C(page, name, typeof(Image), typeof(IapProductDescriptor));
		IapProductDescriptor d = g.GetComponent<IapProductDescriptor>();
		typeof(IapProductDescriptor).GetField("_iapProduct", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(d, product);
		title = Txt(g, "Title");
		price = Txt(g, "Price");
		return Wire(g, flow, "OnClick_Purchase", d);
	}

	/// <summary>The unlock dialog (inactive): its price, its unlock button (GameFlowService.BuyDialog_OK) and its No button closing it, each with its text.</summary>
	static void UnlockDialog(Scene s)
	{
		GameFlowService flow = s.Get<GameFlowService>();
		GameObject dialog = flow.unlock_dialog = Off(C(s.canvas, "UnlockDialog"));
		flow.unlock_price = Txt(dialog, "Price");
		flow.unlock_buttonText = Txt(Wire(C(dialog, "Unlock", typeof(Image)), flow, "BuyDialog_OK"), "Text");
		GameObject no = C(dialog, "UnlockNo", typeof(Image), typeof(Button));
		no.GetComponent<Button>().onClick.AddListener(() => dialog.SetActive(false));
		flow.unlock_buttonNo = Txt(no, "Text");
	}

	/// <summary>The season dialog (inactive): title, description, its skip button (StateMainMenu.OnClickSkipTutorial) and its OK button (on to the adventure), each closing it.</summary>
	static void UnlockAutoDialog(Scene s)
	{
		GameFlowService flow = s.Get<GameFlowService>();
		StateMainMenu menu = State<StateMainMenu>(s);
		GameObject dialog = flow.unlockAuto_dialog = Off(C(s.canvas, "UnlockAutoDialog"));
		flow.unlockAuto_title = Txt(dialog, "unlockAuto_title");
		flow.unlockAuto_desc = Txt(dialog, "unlockAuto_desc");
		flow.unlockAuto_skip = Wire(C(dialog, "unlockAuto_skip", typeof(Image)), menu, "OnClickSkipTutorial");
		flow.text_unlockAuto_skip = Txt(flow.unlockAuto_skip, "Text");
		GameObject ok = Wire(C(dialog, "unlockAuto_OK", typeof(Image)), menu, "OnClickSkipTutorialOK");
		foreach (GameObject button in new[] { flow.unlockAuto_skip, ok })
			button.GetComponent<Button>().onClick.AddListener(() => dialog.SetActive(false));
	}

	// ---- states ----

	static T State<T>(Scene s) where T : StateProcess => (T)s.states[typeof(T)];

	static void States(Scene s)
	{
		StateBuildSetup setup = State<StateBuildSetup>(s);
		setup.spriteIconVoid = new Sprite[2];
		setup.backscreenPrefab = Scene.Prefab("Backscreen", typeof(Image), typeof(Button));
		C(setup.backscreenPrefab, "ImageBSLock");
		C(setup.backscreenPrefab, "ImageBSNew");
		setup.drawerMenu = Drawer(setup.gameObject, "drawerMenu", -200);
		setup.drawerSize = Drawer(setup.gameObject, "drawerSize", 200);
		setup.drawerBack = Drawer(setup.gameObject, "drawerBack", 200);

		// Crop corners (even indexes) at the corners of the 1024x768 sheet, midpoints between them; the index follows the name's first four characters.
		// The sheet and its dots lie in a frame centred where the GUI camera looks.
		StateBuildCropper cropper = State<StateBuildCropper>(s);
		GameObject cropFrame = C(cropper.gameObject, "SheetFrame");
		cropFrame.transform.localPosition = (Vector2)s.cameraGUI.transform.position;
		cropper.rawImage_sheet = C(cropFrame, "rawImage_sheet", typeof(RawImage)).GetComponent<RawImage>();
		Vector2[] corners = { new Vector2(-512, 384), new Vector2(512, 384), new Vector2(512, -384), new Vector2(-512, -384) };
		cropper.dots = Enumerable.Range(0, 8).Select(i =>
		{
			RectTransform r = (RectTransform)C(cropFrame, "Dot_" + i, typeof(Image)).transform;
			r.anchoredPosition = i % 2 == 0 ? corners[i / 2] : (corners[i / 2] + corners[(i / 2 + 1) % 4]) / 2;
			return r;
		}).ToArray();

		StateListLevelsLocal local = State<StateListLevelsLocal>(s);
		local.textAreYouSure = Txt(local.areYouSurePrefab = C(local.gameObject, "areYouSurePrefab"), "textAreYouSure");
		local.text_RejectReason = Txt(local.gameObject_dialogRejectReason = Off(C(local.gameObject, "gameObject_dialogRejectReason")), "text_RejectReason");
		local.crewPanel_GameObject = LocalCell();
		local.spriteIcon = new Sprite[(int)LEVEL_MODE.NONE];
		local.spriteDeleteIcon = new Sprite[2];

		StateListLevelsCloud cloud = State<StateListLevelsCloud>(s);
		cloud.scrolling = Rect(cloud.gameObject, "scrolling");
		cloud.levelBox = Enumerable.Range(0, 18).Select(i => Wire(CloudCell(cloud.scrolling.gameObject, "levelBox" + i), cloud, "OnClickLevel", i - 6)).ToArray();

		StateListLevelsCampaign campaign = State<StateListLevelsCampaign>(s);
		campaign.scrolling = Rect(campaign.gameObject, "scrolling");
		campaign.campaignDef = Enumerable.Range(0, 3).Select(i => Season(campaign.scrolling.gameObject, "Season" + i)).ToArray();

		StateDetailLevel detail = State<StateDetailLevel>(s);
		GameObject difficulty = detail.gameObject_dialogSelectDifficulty = Off(C(detail.gameObject, "dialogSelectDifficulty"));
		Wire(C(difficulty, "Button_Easy", typeof(Image)), detail, "OnClickSetDifficultyEasy");
		Wire(C(difficulty, "Button_Medium", typeof(Image)), detail, "OnClickSetDifficultyNormal");
		Wire(C(difficulty, "Button_Hard", typeof(Image)), detail, "OnClickSetDifficultyHard");
		detail.gameObject_ButtonHeart = Wire(Labelled(detail.gameObject, "ButtonHeart"), detail, "OnClickLike");

		StateVictory victory = State<StateVictory>(s);
		victory.gameObject_ratingStars = C(victory.gameObject, "ratingStars");
		victory.imageRate = Enumerable.Range(0, 3).Select(i => Img(victory.gameObject_ratingStars, "Star" + i)).ToArray();
		victory.gameObject_heart = Wire(Labelled(victory.gameObject, "heart"), victory, "OnClickLike");

		StateConfig config = State<StateConfig>(s);
		config.gameObject_paysScrollRect = C(config.gameObject, "paysScrollRect");
		C(config.gameObject_paysScrollRect, "Scrolling");
		config.gameObject_paysCellulePrefab = Scene.Prefab("PaysCellule", typeof(Image), typeof(Button));
		Txt(config.gameObject_paysCellulePrefab, "Name");
		C(config.gameObject_paysCellulePrefab, "Flag", typeof(RawImage));

		StateEditLevel edit = State<StateEditLevel>(s);
		edit.buttons = C(edit.gameObject, "buttons");
		for (int i = 0; i < 8; i++) Wire(C(edit.buttons, "Button_" + i, typeof(Image)), edit, "OnClickChangeColor", i);

		StateMainMenu menu = State<StateMainMenu>(s);
		menu.banderolle = C(menu.gameObject, "banderolle");
		Txt(menu.banderolle, "Text");

		StateBuildPublish publish = State<StateBuildPublish>(s);
		publish.button_publish = Labelled(publish.gameObject, "button_publish");

		// One slide per tip of StateBuildSlides (pages 0..8).
		State<StateBuildSlides>(s).Slides = new GameObject[9];
		State<StatePlayLevel>(s).startPointPrefab = Scene.Prefab("StartPoint");
		Draw(State<StateDraw>(s));
	}

	// ---- drawing ----

	/// <summary>StateDraw in screen pixels: the sheet (420x420, centred at 400,265) in a frame so the code can reset its local position,
	/// the tool bar along the bottom (excluded from drawing), the size dialog with its slider (1..20) wired to OnSliderChangeStrokeSize.</summary>
	static void Draw(StateDraw draw)
	{
		GameObject frame = C(draw.gameObject, "SheetFrame");
		frame.transform.localPosition = new Vector3(400, 265, 0);
		draw.sheet = C(frame, "sheet");
		((RectTransform)draw.sheet.transform).sizeDelta = new Vector2(420, 420);
		draw.rawImage_sheet = C(draw.sheet, "rawImage_sheet", typeof(RawImage)).GetComponent<RawImage>();
		((RectTransform)draw.rawImage_sheet.transform).sizeDelta = new Vector2(420, 420);
		RectTransform bar = Rect(draw.gameObject, "ToolBar");
		bar.localPosition = new Vector3(400, 25, 0);
		bar.sizeDelta = new Vector2(800, 50);
		draw.gameObjects_exclude = new[] { bar };
		draw.sliderDialog = Off(C(draw.gameObject, "sliderDialog"));
		draw.sliderDialog.transform.localPosition = new Vector3(400, 120, 0);
		((RectTransform)draw.sliderDialog.transform).sizeDelta = new Vector2(400, 80);
		draw.sizeSlider = C(draw.sliderDialog, "sizeSlider", typeof(Slider)).GetComponent<Slider>();
		draw.sizeSlider.maxValue = 20;
		draw.sizeSlider.minValue = 1;
		draw.sizeSlider.onValueChanged.AddListener(v => draw.OnSliderChangeStrokeSize((int)v));
		draw.textSlider = Txt(draw.sliderDialog, "textSlider");
	}

	// ---- the help video dialog; its lock is the help (SOS) button's lock in the level detail, so it is
	// active only while that state is shown (elsewhere, as for the build tutorial, the video plays) ----
	static void HelpVideo(Scene s)
	{
		YoutubeInterface youtube = s.Get<YoutubeInterface>();
		GameObject dialog = youtube.dialogVideoYoutube = Off(C(youtube.gameObject, "dialogVideoYoutube"));
		youtube.Text_title = Txt(dialog, "Text_title");
		youtube.Text_help = Txt(dialog, "Text_help");
		youtube.Text_no = Txt(Wire(C(dialog, "Button_no", typeof(Image)), youtube, "Stop"), "Text_no");
		youtube.Button_playYoutube = Wire(C(dialog, "Button_playYoutube", typeof(Image)), youtube, "Play", "");
		youtube.Button_unlockYoutube = Wire(C(dialog, "Button_unlockYoutube", typeof(Image)), youtube, "OnClick_Unlock");
		StateDetailLevel detail = State<StateDetailLevel>(s);
		detail.gameObject_sosButton = Wire(C(detail.gameObject, "sosButton", typeof(Image)), detail, "OnClickHelp");
		youtube.lockedIcon = detail.gameObject_sosLock = C(detail.gameObject_sosButton, "sosLock");
	}

	// ---- the notification banner, hidden above the top edge (0), slides down to show its texts ----
	static void PushBanner(Scene s)
	{
		PushInterface push = s.Get<PushInterface>();
		push.dialogPosition = Rect(push.gameObject, "dialogPosition");
		push.dialogPosition.anchoredPosition = new Vector2(0, push.closeSwitch);
		push.openSwitch = -100f;
		Wire(C(push.dialogPosition.gameObject, "Button_close", typeof(Image)), push, "OnClickClosePush");
		push.dialogTitle = Txt(push.dialogPosition.gameObject, "dialogTitle");
		push.dialogTextWithTitle = Txt(push.dialogPosition.gameObject, "dialogTextWithTitle");
		push.dialogText = Txt(push.dialogPosition.gameObject, "dialogText");
	}

	// A closed drawer (pas < 0) that slides to dest when opened.
	static StateBuildSetup.Drawer Drawer(GameObject state, string name, float dest) =>
		new StateBuildSetup.Drawer { rectTransform = Rect(state, name), dest = dest, pas = -0.1f };

	/// <summary>The cell of my levels: the Button_Edit holds the name (first Text), status, heart, pages, mode icon and thumbnail; delete, play and share buttons.</summary>
	static GameObject LocalCell()
	{
		GameObject g = Scene.Prefab("CrewPanel");
		GameObject e = C(g, "Button_Edit", typeof(Image), typeof(Button));
		Txt(e, "Name");
		Txt(C(e, "CrewPanel_Status", typeof(Image)), "Text");
		Txt(C(e, "Heart"), "Text");
		Txt(C(e, "NbPages"), "Text");
		C(e, "Iconify", typeof(Image));
		C(C(e, "CrewPanel_Screen", typeof(Image)), "ThumbImage", typeof(RawImage));
		foreach (string b in new[] { "Button_Delete", "Button_Play", "Button_Share" }) C(g, b, typeof(Image), typeof(Button));
		return g;
	}

	/// <summary>A cell of the levels catalogue: thumbnail, progress, pages, check, mode, and the mask holding title, runs and likes.</summary>
	static GameObject CloudCell(GameObject parent, string name)
	{
		GameObject g = C(parent, name, typeof(Image), typeof(Button));
		C(g, "thumb", typeof(RawImage));
		C(g, "progress", typeof(Image));
		Txt(C(g, "nbpages"), "Text");
		C(g, "check");
		C(g, "mode", typeof(Image));
		GameObject mask = C(g, "mask", typeof(Image));
		Txt(mask, "title");
		Txt(C(mask, "Runs"), "Text");
		Txt(C(mask, "Likes"), "Text");
		return g;
	}

	/// <summary>A season page of the campaign: its serpents, number, next-character icon and 7 episode panels.</summary>
	static StateListLevelsCampaign.CampaignDef Season(GameObject parent, string name)
	{
		GameObject g = C(parent, name);
		return new StateListLevelsCampaign.CampaignDef
		{
			serpentFull = Img(g, "serpentFull"),
			serpentVoid = Img(g, "serpentVoid"),
			seasonNumber = Txt(g, "seasonNumber"),
			seasonNextIcon = Img(g, "seasonNextIcon"),
			levelPanelList = Enumerable.Range(0, 7).Select(i => EpisodePanel(g, "Level" + i).transform).ToArray(),
		};
	}

	static GameObject EpisodePanel(GameObject parent, string name)
	{
		GameObject g = C(parent, name, typeof(Image), typeof(Button));
		C(g, "thumb", typeof(RawImage));
		C(g, "locked");
		C(g, "progress");
		Img(C(g, "PointFull"), "ImageStarFull");
		Stars(g, "score", 3);
		return g;
	}

	// ---- build from a photo: the camera's size, the sliders and the title field as the scene wires them ----

	static void BuildFromPhoto(Scene s)
	{
		// Orthographic size at zoom 1: a page (195 units) fills the screen's height at CameraZoom's zoom 120/70.
		s.camera3D.GetComponent<Camera>().orthographicSize = 60;
		// The GUI camera shows the canvas's 1024x768 layout (the cropper's sheet) whole: 768 units high.
		s.cameraGUI.GetComponent<Camera>().orthographicSize = 384;
		// The page's collider lies behind the sheet: a tap reaches the shapes' masks (just in front of the sheet) first.
		s.Get<global::Game>().ecran.GetComponent<BoxCollider>().center = new Vector3(0, 0, 5);
		StateBuildCompute compute = State<StateBuildCompute>(s);
		compute.sliderBlack = Slider(compute.gameObject, "sliderBlack", 0, 1, PW_Color.DEFAUTL_BLACK, compute.OnSliderChangeBlack);
		compute.sliderSat = Slider(compute.gameObject, "sliderSat", 0, 1, PW_Color.DEFAUTL_SAT, compute.OnSliderChangeSat);
		StateBuildSetup setup = State<StateBuildSetup>(s);
		setup.sliderZoom = Slider(setup.gameObject, "sliderZoom", 0.5f, 2f, 1f, setup.OnSliderChange);
		setup.colorPickerSliderR = Slider(setup.gameObject, "colorPickerSliderR", 0, 1, 1, setup.OnSliderColorChange);
		setup.colorPickerSliderG = Slider(setup.gameObject, "colorPickerSliderG", 0, 1, 1, setup.OnSliderColorChange);
		setup.colorPickerSliderB = Slider(setup.gameObject, "colorPickerSliderB", 0, 1, 1, setup.OnSliderColorChange);
		setup.inputFieldTitle = C(setup.gameObject, "inputFieldTitle", typeof(InputField)).GetComponent<InputField>();
		setup.inputFieldTitle.onValueChanged.AddListener(t => setup.OnTitleChange());
		setup.inputFieldTitle.onEndEdit.AddListener(t => setup.OnTitleValide());
	}

	static Slider Slider(GameObject parent, string name, float min, float max, float value, UnityEngine.Events.UnityAction changed)
	{
		Slider slider = C(parent, name, typeof(Slider)).GetComponent<Slider>();
		slider.minValue = min;
		slider.maxValue = max;
		slider.value = value;
		slider.onValueChanged.AddListener(v => changed());
		return slider;
	}
}

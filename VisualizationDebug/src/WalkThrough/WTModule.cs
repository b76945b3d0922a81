/*
 * Drives the game's main menu and player progress through named controller events. WTStart loads
 * upgrade and map definitions, then player progress, and checks an MD5 of the progress against the
 * saved hash. If the check fails, progress is reset and the definitions are reloaded; then the
 * menu is built. Menu events swap layers to show the upgrades, maps or help views, and game start
 * and end events pick a level and update the hints. The static Maps and Upgrades collections hold
 * the shared game state, and SaveAll writes them back to XML after each score change and on exit.
 */
using Base;
using Base.Controller;
using Base.Controller.Events;
using System.IO;
using System;
using System.Collections.Generic;
using System.Xml;
using Base.View;
using NAudio.Wave;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Text;

namespace VisualizationDebug.WalkThrough
{
    class WTModule: Base.TModule
    {
		public WTModule ()
		{
			ModuleType = TModuleTypes.WT;
		}
		
		protected override void SetUpController(Base.Controller.TController controller)
		{
			_controller = controller;
			_controller.AddEventHandler("WTStart", new EventHandler<EventArgs>(WTStart));
			_controller.AddEventHandler("WTGameStart", new EventHandler<EventArgs>(WTGameStart));
			_controller.AddEventHandler("WTUpgradesViewStart", new EventHandler<EventArgs>(UpgradesViewStart));
			_controller.AddEventHandler("WTUpgradesViewEnd", new EventHandler<EventArgs>(UpgradesViewEnd));
			_controller.AddEventHandler("WTMapsViewStart", new EventHandler<EventArgs>(MapsViewStart));
			_controller.AddEventHandler("WTMapsViewEnd", new EventHandler<EventArgs>(MapsViewEnd));
			_controller.AddEventHandler("WTHelpViewStart", new EventHandler<EventArgs>(HelpViewStart));
			_controller.AddEventHandler("WTHelpViewEnd", new EventHandler<EventArgs>(HelpViewEnd));
			// Arguments are cast with "as", so an argument of another type reaches the handler as
			// null.
			_controller.AddEventHandler("WTUpgradeSet", new EventHandler<EventArgs>((o, args) => UpgradeSet(o, args as WTUpgradesEventArgs)));
			_controller.AddEventHandler("WTUpgradeSend", new EventHandler<EventArgs>(UpgradesSend));
			_controller.AddEventHandler("WTLevelTimerValueSet", new EventHandler<EventArgs>((o, args) => mapTimeSet(o, args as TimeSpanEventArgs)));
			_controller.AddEventHandler("WTLevelSelect", new EventHandler<EventArgs>((o, args) => levelSelect(o, args as IntegerEventArgs)));
			_controller.AddEventHandler("WTScoreGet", new EventHandler<EventArgs>(WTScoreGetEH));
			_controller.AddEventHandler("WTScoreAdd", new EventHandler<EventArgs>(WTScoreAddEH));
		}

		/// <summary>
		/// The stored choice is consumed by the next game start and reset to -1 there.
		/// </summary>
		void levelSelect(Object sender, IntegerEventArgs iea)
		{
			selectedNum=iea.i; 		
		}

		private void SaveList(XmlDocument document, XmlNode node, Object obj)
		{
		    WTXMLFileSave.AddAttribute(document, node, "count", (String)obj);
		}

		public const String version="v1.3.11 от 2012.12.11";
		
		public const int countLevels=20;

		public const int DeveloperMode=0;
		
		private const String PlayerFile="player.xml";

		private const String PlayerFileMaps="playerMaps.xml";
		
		private const String PlayerFileUpgrades="playerUpgrades.xml";
		
		private const String MapsFile="Resources/maps.xml";
		private const String UpgradesFile="Resources/upgrades.xml";

		String WTMenuLayer="WTMenuLayer";
		String WTUpgradesLayer="WTUpgradesLayer";
		String WTMapsLayer="WTMapsLayer";

		/// <summary>
		/// Map definitions in file order; an index into this list is the level number sent with
		/// WTStartGameLevel.
		/// </summary>
		public static List<WTMapInfo> Maps=new List<WTMapInfo>();

		/// <summary>
		/// Upgrades keyed by type; LoadUpgrades fills it, and the player file only toggles entries
		/// already present.
		/// </summary>
		public static Dictionary<EnumUpgrades,WTUpgradeInfo> Upgrades=new Dictionary<EnumUpgrades, WTUpgradeInfo>();
		
		WTUpgradesView upgradesView;
		
		WTMapsView mapsView;
		
		WTHelpView helpView;
		
		TButtonLineView btnStart;
		
		TButtonLineView btnUpgrades;
		
		TButtonLineView btnMaps;
		
		TButtonLineView btnHelp;
		
		WTStaticTexture bgPicMain;
		
		WTHintsView hints;
		
		/// <summary>
		/// Level of the game in progress; set by WTGameStart and used by mapTimeSet, so a time can
		/// only be recorded after a level has been chosen.
		/// </summary>
		int mapNum=-1;
		
		Int32 Exp=0;
		Int32 Score=0;
		
		/// <summary>
		/// Holds the hash read from the player file only while WTStart verifies it; SavePlayer
		/// recomputes it and clears it again.
		/// </summary>
		String Hash="";

		Int32 selectedNum=-1;
		
		/// <summary>
		/// Records the best time for the level chosen in the last WTGameStart.
		/// </summary>
		void mapTimeSet(Object sender, TimeSpanEventArgs e)
		{
			Maps[mapNum].MapTimeBestSet(e.Time);
		}
		
		void UpgradesViewStart(Object sender, EventArgs e)
		{
			_controller.StartEvent("ViewHideLayer", this, MessageEventArgs.Msg(WTMenuLayer));
			_controller.StartEvent("ViewShowLayer", this, MessageEventArgs.Msg(WTUpgradesLayer));
			upgradesView=new WTUpgradesView(_controller);
			upgradesView.Show();
			_controller.StartEvent("ViewAddObject", this, ViewObjectEventArgs.vObj(WTUpgradesLayer, upgradesView));
		}
		
		/// <summary>
		/// Hints are refreshed here because upgrades may have been toggled while the view was open.
		/// </summary>
		void UpgradesViewEnd(Object sender, EventArgs e)
		{
			_controller.StartEvent("ViewShowLayer", this, MessageEventArgs.Msg(WTMenuLayer));
			_controller.StartEvent("ViewHideLayer", this, MessageEventArgs.Msg(WTUpgradesLayer));
			_controller.StartEvent("ViewDelObject", this, ViewObjectEventArgs.vObj(WTUpgradesLayer, upgradesView));
			upgradesView.Hide();
			upgradesView=null;
			HintsUpdate();
		}
		
		void MapsViewStart(Object sender, EventArgs e)
		{
			_controller.StartEvent("ViewHideLayer", this, MessageEventArgs.Msg(WTMenuLayer));
			_controller.StartEvent("ViewShowLayer", this, MessageEventArgs.Msg(WTMapsLayer));
			mapsView=new WTMapsView(_controller);
			mapsView.Show();
			_controller.StartEvent("ViewAddObject", this, ViewObjectEventArgs.vObj(WTMapsLayer, mapsView));
		}
		
		void MapsViewEnd(Object sender, EventArgs e)
		{
			_controller.StartEvent("ViewShowLayer", this, MessageEventArgs.Msg(WTMenuLayer));
			_controller.StartEvent("ViewHideLayer", this, MessageEventArgs.Msg(WTMapsLayer));
			_controller.StartEvent("ViewDelObject", this, ViewObjectEventArgs.vObj(WTMapsLayer, mapsView));
			mapsView.Hide();
			mapsView=null;
		}
		
		/// <summary>
		/// The help view reuses the maps layer, so it is shown and hidden through that layer.
		/// </summary>
		void HelpViewStart(Object sender, EventArgs e)
		{
			_controller.StartEvent("ViewHideLayer", this, MessageEventArgs.Msg(WTMenuLayer));
			_controller.StartEvent("ViewShowLayer", this, MessageEventArgs.Msg(WTMapsLayer));
			helpView=new WTHelpView(_controller);
			helpView.Show();
			_controller.StartEvent("ViewAddObject", this, ViewObjectEventArgs.vObj(WTMapsLayer, helpView));
		}
		
		void HelpViewEnd(Object sender, EventArgs e)
		{
			_controller.StartEvent("ViewShowLayer", this, MessageEventArgs.Msg(WTMenuLayer));
			_controller.StartEvent("ViewHideLayer", this, MessageEventArgs.Msg(WTMapsLayer));
			_controller.StartEvent("ViewDelObject", this, ViewObjectEventArgs.vObj(WTMapsLayer, helpView));
			helpView.Hide();
			helpView=null;
		}

		/// <summary>
		/// All three layers sit on the same top group; only the menu layer starts visible.
		/// </summary>
		protected override void SetUpView(TView view, Base.Controller.TController controller)
		{
			view.AddLayer(WTMenuLayer, TViewLayersNames.GameTop, 1, false);
			view.ShowLayer(WTMenuLayer);
			view.AddLayer(WTUpgradesLayer, TViewLayersNames.GameTop, 1, false);
			view.HideLayer(WTUpgradesLayer);
			view.AddLayer(WTMapsLayer, TViewLayersNames.GameTop, 1, false);
			view.HideLayer(WTMapsLayer);
		}
		
		/// <summary>
		/// The finish handlers are added for each game and removed in WTGameEnd, so they don't pile
		/// up across games.
		/// </summary>
		void WTGameStart(Object sender, EventArgs e)
		{
			_controller.AddEventHandler("WTLevelFinished", new EventHandler<EventArgs>(WTGameEnd));
			_controller.AddEventHandler("WTLevelFinishVictory", new EventHandler<EventArgs>(WTGameVictory));
			
			_controller.StartEvent("ViewHideLayer", this, MessageEventArgs.Msg(WTMenuLayer));
			mapNum=getStartedLevelNum();

			_controller.StartEvent("WTStartGameLevel", this, IntegerEventArgs.Send(mapNum));
		}

		/// <summary>
		/// Returns a level chosen through WTLevelSelect if there is one, else the first map with no
		/// best time. Example: best times 5s, zero, zero give 1. If every map has a time, the last
		/// index comes back; an empty list gives -1.
		/// </summary>
		private int getStartedLevelNum() 
		{
		    int levelNum = -1;
		
		    if (selectedNum != -1)
		    {
		        levelNum = selectedNum;
		        selectedNum = -1;
		        return levelNum;
		    }

		    foreach (WTMapInfo wtMapInfo in Maps)
		    {
		        levelNum++;
		        
		        if (wtMapInfo.MapTimeBest == TimeSpan.Zero)
		            break;
		    }

		    return levelNum;
		}

		void WTGameEnd(Object sender, EventArgs e)
		{
			_controller.StartEvent("ViewShowLayer", this, MessageEventArgs.Msg(WTMenuLayer));
			_controller.RemoveEventHandler("WTLevelFinished", new EventHandler<EventArgs>(WTGameEnd));
			_controller.RemoveEventHandler("WTLevelFinishVictory", new EventHandler<EventArgs>(WTGameVictory));

			HintsUpdate();
		}
		
		void WTGameVictory(Object sender, EventArgs e)
		{
		}
		
		private void WTScoreAddEH(Object sender, EventArgs e)
		{
			WTScoreAdd(sender, e as IntegerEventArgs);
		}
		
		/// <summary>
		/// Every amount adds to Score, but only amounts above 300 also add to Exp: 250 leaves Exp
		/// unchanged, 400 adds 400 to both. Progress is saved at once.
		/// </summary>
		void WTScoreAdd(Object sender, IntegerEventArgs e)
		{
		    int i = e.i;
			Score+=i;
		    if (i > 300)
		        Exp += i;
			SaveAll();
		}
		
		private void WTScoreGetEH(Object sender, EventArgs e)
		{
			WTScoreGet(sender, e as IntegerEventArgs);
		}
		
		/// <summary>
		/// Replies by writing the current score into the caller's argument object.
		/// </summary>
		void WTScoreGet(Object sender, IntegerEventArgs e)
		{
			e.Set(Score);
		}

		void WTStart(Object sender, EventArgs e)
		{

			//загрузить статическую переменную из хмл
			Hash="";	
			// Definitions must load before player progress, because LoadPlayerMaps and
			// LoadPlayerUpgrades update entries that already exist. An upgrade type in the player
			// file that has no definition makes the dictionary indexer throw.
			new WTXMLFileLoad(UpgradesFile, this.LoadUpgrades).Load();
			new WTXMLFileLoad(MapsFile, this.LoadMaps).Load();
			new WTXMLFileLoad(PlayerFile, this.LoadPlayer).Load();
			new WTXMLFileLoad(PlayerFileMaps, this.LoadPlayerMaps).Load();
			new WTXMLFileLoad(PlayerFileUpgrades, this.LoadPlayerUpgrades).Load();

			
			string hashStr1 = "";

		    hashStr1=GetStringToHash();
			
            string hashOfInput = GetMd5Hash(hashStr1);
			
			// A missing player file leaves Hash empty, so the check fails and progress starts from
			// zero. The collections are replaced rather than cleared, then the definitions are
			// loaded again without the player files.
			if(!VerifyMd5Hashes(hashOfInput, Hash))
			{
				Exp=0;
				Score=0;
				Upgrades=new Dictionary<EnumUpgrades, WTUpgradeInfo>();
				Maps=new List<WTMapInfo>();
				new WTXMLFileLoad(UpgradesFile, this.LoadUpgrades).Load();
				new WTXMLFileLoad(MapsFile, this.LoadMaps).Load();
			}


			// ExitProgramm saves all progress, so the menu is built only after the state is
			// settled.
			_controller.AddEventHandler("ExitProgramm", new EventHandler<EventArgs>(ExitProgramm));
			bgPicMain=new WTStaticTexture(_controller);
			bgPicMain.Show();
			bgPicMain.Init(0,0,"WTBGMain");
			_controller.StartEvent("ViewAddObject", this, ViewObjectEventArgs.vObj(WTMenuLayer, bgPicMain));
			
			btnStart=new TButtonLineView(_controller);
		    btnStart.Show();
			btnStart.SetCoordinates(400, 190);
			btnStart.SetSize(250, 50);
			btnStart.Init("WTGameStart", "пуск", "Запуск игры");
			_controller.StartEvent("ViewAddObject", this, ViewObjectEventArgs.vObj(WTMenuLayer, btnStart));
			
			btnUpgrades=new TButtonLineView(_controller);
		    btnUpgrades.Show();
			btnUpgrades.SetCoordinates(400, 340);
			btnUpgrades.SetSize(250, 50);
			btnUpgrades.Init("WTUpgradesViewStart", "Улучшения", "Просмотр и покупка улучшений");
			_controller.StartEvent("ViewAddObject", this, ViewObjectEventArgs.vObj(WTMenuLayer, btnUpgrades));
			
			btnMaps=new TButtonLineView(_controller);
		    btnMaps.Show();
			btnMaps.SetCoordinates(400, 270);
			btnMaps.SetSize(250, 50);
			btnMaps.Init("WTMapsViewStart", "Карты", "Просмотр информации о картах");
			_controller.StartEvent("ViewAddObject", this, ViewObjectEventArgs.vObj(WTMenuLayer, btnMaps));
			
			btnHelp=new TButtonLineView(_controller);
		    btnHelp.Show();
			btnHelp.SetCoordinates(100, 630);
			btnHelp.SetSize(450, 110);
			btnHelp.Init("WTHelpViewStart", "Помощь", "Нажмите для просмотра помощи к игре");
			_controller.StartEvent("ViewAddObject", this, ViewObjectEventArgs.vObj(WTMenuLayer, btnHelp));
			
			hints=new WTHintsView(_controller);
			hints.Show();
			_controller.StartEvent("ViewAddObject", this, ViewObjectEventArgs.vObj(WTMenuLayer, hints));

			HintsUpdate();
			
		}
		
		/// <summary>
		/// Concatenates Exp, Score, each map's best time in list order and each upgrade's IsSetted
		/// flag in dictionary order. Saving and verifying must walk the collections in the same
		/// order, or the hashes differ.
		/// </summary>
		string GetStringToHash()
		{
			string hashStr1 = "";
		    hashStr1=Exp.ToString()+Score.ToString();
			foreach (WTMapInfo wtMapInfo in Maps)
			{
				hashStr1=hashStr1+wtMapInfo.MapTimeBest.ToString();
			}
			foreach(KeyValuePair<EnumUpgrades, WTUpgradeInfo> kvp in Upgrades)
			{
				hashStr1=hashStr1+kvp.Value.IsSetted.ToString();
			}
			
			return hashStr1;
		}
		
		void UpgradesSend(Object sender, EventArgs e)
		{
			foreach(KeyValuePair<EnumUpgrades, WTUpgradeInfo> kvp in Upgrades)
			{
				_controller.StartEvent("WTUpgradeUpdate", this, WTUpgradesEventArgs.Send(kvp.Value));
			}
		}
		
		/// <summary>
		/// Counts bought upgrades and unbought ones the score can pay for. Example: Score 500, one
		/// upgrade bought and two unbought costing 300 and 800 sends Score 500, ToBuy 1, all 3,
		/// bought 1.
		/// </summary>
		void HintsUpdate()
		{
			Int32 Gained=0;
			Int32 ToBuy=0;
			
			foreach(KeyValuePair<EnumUpgrades, WTUpgradeInfo> kvp in Upgrades)
			{
				if(kvp.Value.IsSetted==true)
					Gained++;
				else
					if(Score>=kvp.Value.GainCost)
						ToBuy++;				
			}
			
			_controller.StartEvent("WTHintsScore", this, IntegerEventArgs.Send(Score));
			_controller.StartEvent("WTHintsUpsToBuy", this, IntegerEventArgs.Send(ToBuy));
			_controller.StartEvent("WTHintsUpsAll", this, IntegerEventArgs.Send(Upgrades.Count));
			_controller.StartEvent("WTHintsBuyed", this, IntegerEventArgs.Send(Gained));
		}
		
		void ExitProgramm(Object sender, EventArgs e)
		{
			SaveAll();
		}
		
		/// <summary>
		/// Writes the player file and player progress, then also rewrites the definition files
		/// under Resources from the in-memory lists.
		/// </summary>
		void SaveAll()
		{
			// The single element lets the player file be written from a one-item collection;
			// SavePlayer ignores the item and writes module fields.
			List<Int32> keyPath=new List<Int32>();
			keyPath.Add(1);
			(new WTXMLFileSave(PlayerFile, "Info", "Player", SavePlayer, keyPath)).Save();

			// Empty collections are skipped, so an existing file is left as it was instead of
			// being written empty.
			if(Maps.Count>0)
				(new WTXMLFileSave(PlayerFileMaps, "Maps", "Map", SavePlayerMaps, Maps)).Save();
			if(Upgrades.Count>0)
				(new WTXMLFileSave(PlayerFileUpgrades, "Upgrades", "Upgrade", SavePlayerUpgrade, Upgrades)).Save();

			if(Upgrades.Count>0)
				(new WTXMLFileSave(UpgradesFile, "Upgrades", "Upgrade", SaveUpgrade, Upgrades)).Save();
			if(Maps.Count>0)
				(new WTXMLFileSave(MapsFile, "Maps", "Map", SaveMap, Maps)).Save();
		}
		
		/// <summary>
		/// Flips the gained state of the requested upgrade and broadcasts the updated entry to the
		/// views.
		/// </summary>
		void UpgradeSet(Object sender, WTUpgradesEventArgs wtUpgradesEventArgs)
		{
		    WTUpgradeInfo upgradeInfo = Upgrades[wtUpgradesEventArgs.NeededType];
			upgradeInfo.Gain(!upgradeInfo.IsSetted);
			_controller.StartEvent("WTUpgradeUpdate", this, WTUpgradesEventArgs.Send(Upgrades[wtUpgradesEventArgs.NeededType]));
		}

		void LoadUpgrades(XmlNode node)
		{
		    EnumUpgrades enumUpgrades;
		    // Nodes whose type doesn't parse as an enum value are skipped; a duplicate type makes
		    // Dictionary.Add throw.
		    if (Enum.TryParse(WTXMLFileLoad.GetAttributeValue(node, "upgradeType"), out enumUpgrades))
		    {
		        String textName = WTXMLFileLoad.GetAttributeValue(node, "name");
		        String textDescription = WTXMLFileLoad.GetAttributeValue(node, "description");
		        Int32 gainCost = Convert.ToInt32(WTXMLFileLoad.GetAttributeValue(node, "gainCost"));
		        Int32 useCost1 = Convert.ToInt32(WTXMLFileLoad.GetAttributeValue(node, "useCost1"));
		        Int32 useCost2 = Convert.ToInt32(WTXMLFileLoad.GetAttributeValue(node, "useCost2"));

				Upgrades.Add(enumUpgrades, new WTUpgradeInfo(enumUpgrades, textName, textDescription, gainCost, useCost1, useCost2));
			}
		}
		
		/// <summary>
		/// The hash is kept only for the check in WTStart.
		/// </summary>
		void LoadPlayer(XmlNode node)
		{
			Exp=Convert.ToInt32(WTXMLFileLoad.GetAttributeValue(node, "exp"));	
			Score=Convert.ToInt32(WTXMLFileLoad.GetAttributeValue(node, "score"));
			Hash=WTXMLFileLoad.GetAttributeValue(node, "hash");
		}
		
		/// <summary>
		/// Applies a saved best time to the first map with the same name; names not in Maps and
		/// times that don't parse are ignored.
		/// </summary>
		void LoadPlayerMaps(XmlNode node)
		{
		    string textName = WTXMLFileLoad.GetAttributeValue(node, "name");
		    TimeSpan timeSpan;

		    if (!TimeSpan.TryParse(WTXMLFileLoad.GetAttributeValue(node, "time"), out timeSpan)) return;

		    foreach (WTMapInfo wtMapInfo in Maps)
		    {
		        if (wtMapInfo.MapName != textName) continue;
		        wtMapInfo.MapTimeBestSet(timeSpan);
		        break;
		    }
		}
		
		/// <summary>
		/// Both attributes must parse, or the node is skipped; "num" holds the enum name written by
		/// SavePlayerUpgrade.
		/// </summary>
		void LoadPlayerUpgrades(XmlNode node)
		{
		    bool gained;
		    if (!Boolean.TryParse(WTXMLFileLoad.GetAttributeValue(node, "gained"), out gained)) return;
		    EnumUpgrades upgradeType;
		    if (Enum.TryParse(WTXMLFileLoad.GetAttributeValue(node, "num"), out upgradeType))
		        Upgrades[upgradeType].Gain(gained);
		}
		
		/// <summary>
		/// The hash is computed from the values being written, so a later load matches only if
		/// nothing changed in between. Clearing it afterwards leaves Hash holding a value only
		/// during a load.
		/// </summary>
		void SavePlayer(XmlDocument document, XmlNode node, Object obj)
		{
			WTXMLFileSave.AddAttribute(document, node, "exp", Exp.ToString());
			WTXMLFileSave.AddAttribute(document, node, "score", Score.ToString());
			string hashStr1 = "";
		    hashStr1=GetStringToHash();
			Hash=GetMd5Hash(hashStr1);
			WTXMLFileSave.AddAttribute(document, node, "hash", Hash.ToString());
			Hash="";
		}
		
		void SavePlayerMaps(XmlDocument document, XmlNode node, Object obj)
		{
			WTMapInfo wtMapInfo=(WTMapInfo)obj;
			WTXMLFileSave.AddAttribute(document, node, "name", wtMapInfo.MapName);
			WTXMLFileSave.AddAttribute(document, node, "time", wtMapInfo.MapTimeBest.ToString());
		}
		
		void SavePlayerUpgrade(XmlDocument document, XmlNode node, Object obj)
		{
			KeyValuePair<EnumUpgrades, WTUpgradeInfo> wtUpgradesInfo=(KeyValuePair<EnumUpgrades, WTUpgradeInfo>)obj;
			WTXMLFileSave.AddAttribute(document, node, "num", wtUpgradesInfo.Key.ToString());
			WTXMLFileSave.AddAttribute(document, node, "gained", wtUpgradesInfo.Value.IsSetted.ToString());
		}

		/// <summary>
		/// Optional times default to TimeSpan.Zero and optional medal scores to 0; "score" is
		/// converted strictly.
		/// </summary>
		void LoadMaps(XmlNode node)
		{
		    string textName = WTXMLFileLoad.GetAttributeValue(node, "name");
		    string textDescription = WTXMLFileLoad.GetAttributeValue(node, "description");
		    string textScore = WTXMLFileLoad.GetAttributeValue(node, "score");
		    Int32 mapScore = Convert.ToInt32(textScore);

		    TimeSpan mapTimeGold;
		    bool isOK = TimeSpan.TryParse(WTXMLFileLoad.GetAttributeValue(node, "mapTimeGold"), out mapTimeGold);
		    if (!isOK) mapTimeGold = TimeSpan.Zero;

		    TimeSpan mapTimeSylver;
		    isOK = TimeSpan.TryParse(WTXMLFileLoad.GetAttributeValue(node, "mapTimeSylver"), out mapTimeSylver);
		    if (!isOK) mapTimeSylver = TimeSpan.Zero;

		    TimeSpan mapTimeBronze;
		    isOK = TimeSpan.TryParse(WTXMLFileLoad.GetAttributeValue(node, "mapTimeBronze"), out mapTimeBronze);
		    if (!isOK) mapTimeBronze = TimeSpan.Zero;

		    int mapTimeGoldScore;
		    isOK = Int32.TryParse(WTXMLFileLoad.GetAttributeValue(node, "mapTimeGoldScore"), out mapTimeGoldScore);
		    if (!isOK) mapTimeGoldScore = 0;
		    int mapTimeSylverScore;

		    isOK = Int32.TryParse(WTXMLFileLoad.GetAttributeValue(node, "mapTimeSylverScore"), out mapTimeSylverScore);
		    if (!isOK) mapTimeSylverScore = 0;
		    int mapTimeBronzeScore;
		    isOK = Int32.TryParse(WTXMLFileLoad.GetAttributeValue(node, "mapTimeBronzeScore"), out mapTimeBronzeScore);
		    if (!isOK) mapTimeBronzeScore = 0;

		    int FileNum;
		    isOK = Int32.TryParse(WTXMLFileLoad.GetAttributeValue(node, "fileNum"), out FileNum);
            // Without a valid fileNum the map gets its 1-based position: the third map loaded gets
            // 3.
            if (isOK == false) FileNum = Maps.Count + 1;
            

		    WTMapInfo wtMapInfo = WTMapInfo.Full2(textName, textDescription, mapScore, 
				mapTimeGold, mapTimeSylver, mapTimeBronze, 
		        mapTimeGoldScore, mapTimeSylverScore, mapTimeBronzeScore, FileNum);
			Maps.Add(wtMapInfo);
		}
		
		void SaveUpgrade(XmlDocument document, XmlNode node, Object obj)
		{
			KeyValuePair<EnumUpgrades, WTUpgradeInfo> entry = (KeyValuePair<EnumUpgrades, WTUpgradeInfo>)obj;
			WTUpgradeInfo upgradeInfo=entry.Value;
			WTXMLFileSave.AddAttribute(document, node, "upgradeType", upgradeInfo.UpgradeType.ToString());
			WTXMLFileSave.AddAttribute(document, node, "name", upgradeInfo.Name);
			WTXMLFileSave.AddAttribute(document, node, "description", upgradeInfo.Description);
			WTXMLFileSave.AddAttribute(document, node, "gainCost", upgradeInfo.GainCost.ToString()); 
			WTXMLFileSave.AddAttribute(document, node, "useCost1", upgradeInfo.UseCost1.ToString()); 
			WTXMLFileSave.AddAttribute(document, node, "useCost2", upgradeInfo.UseCost2.ToString()); 
		}
		
		void SaveMap(XmlDocument document, XmlNode node, Object obj)
		{
			WTMapInfo wtMapInfo=(WTMapInfo)obj;
			WTXMLFileSave.AddAttribute(document, node, "name",
				wtMapInfo.MapName); 
			WTXMLFileSave.AddAttribute(document, node, "description",
				wtMapInfo.MapDescription); 
			WTXMLFileSave.AddAttribute(document, node, "score",
				wtMapInfo.MapScore.ToString()); 
			WTXMLFileSave.AddAttribute(document, node, "fileNum",
				wtMapInfo.FileNum.ToString()); 
			
			WTXMLFileSave.AddAttribute(document, node, "mapTimeGold", 
				wtMapInfo.MapTimeGold.ToString()); 
			WTXMLFileSave.AddAttribute(document, node, "mapTimeSylver",
				wtMapInfo.MapTimeSylver.ToString()); 
			WTXMLFileSave.AddAttribute(document, node, "mapTimeBronze", 
				wtMapInfo.MapTimeBronze.ToString()); 
			
			WTXMLFileSave.AddAttribute(document, node, "mapTimeGoldScore", 
				wtMapInfo.MapTimeGoldScore.ToString()); 
			
			WTXMLFileSave.AddAttribute(document, node, "mapTimeSylverScore", 
				wtMapInfo.MapTimeSylverScore.ToString()); 
			WTXMLFileSave.AddAttribute(document, node, "mapTimeBronzeScore", 
				wtMapInfo.MapTimeBronzeScore.ToString()); 
		}

		/// <summary>
		/// MD5 of the UTF-8 bytes, written as 32 lowercase hex characters.
		/// </summary>
		static string GetMd5Hash(string input)
        {
            byte[] data;

            // Create a new instance of the MD5 object.
            using (MD5 md5Hasher = MD5.Create())
            {
                // Convert the input string to a byte array and compute the hash.
                data = md5Hasher.ComputeHash(Encoding.UTF8.GetBytes(input));
            }

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                // Two hex digits per byte keep the string a fixed length, even for bytes below 16.
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        // Compare two hashes.
        static bool VerifyMd5Hashes(string hashOfInput, string hash)
        {
            // Create a StringComparer an compare the hashes.
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            // The comparison ignores case, so the stored hash matches whether it was written in
            // upper or lower case.
            if (0 == comparer.Compare(hashOfInput, hash))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}

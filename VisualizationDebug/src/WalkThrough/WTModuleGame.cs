/*
 * Runs one game level from start to teardown. On WTStartGameLevel it clears the pickup counters,
 * writes a snapshot of the controller info to tmp0.xml, builds the ship, rocket, map and timer
 * models and the views, puts the views on layers, and subscribes to finish and pickup events.
 * During play it counts spares and secrets. Victory computes a score breakdown, opens
 * WTVictoryView and queues the score for it. Victory and exit both call clean, which removes the
 * views, clears every object's links, unsubscribes and writes the tmp1 and tmp2 snapshots.
 */
using System;
using System.Xml;
using Base;
using VisualizationDebug.WalkThrough;
using Base.Controller;
using Base.Controller.Events;
using Base.View;


namespace VisualizationDebug.WalkThrough
{
    class WTModuleGame : TModule
    {
        private WTMapModel mapModel;
        private WTHudView hudView;

        private WTPlayerShipModel shipModel;
        private WTMapView mapView;

        private WTRocketsModel rocketsModel;
        private WTRocketsView rView;

        private WTPauseView pauseView;

        private WTTimerModel timerModel;

        private WTTextView textsView;
        private WTBackgroundView backgroundView;

        private WTParticlesView particleView;

        /// <summary>
        /// Reset at each level start and on restart, and incremented by the WTSpareGet and
        /// WTSecretDone handlers.
        /// </summary>
        private int SpareGetCount;
        private int SecretGetCount;

        /// <summary>
        /// Four background tiles, placed one per quadrant around the origin when the level starts.
        /// </summary>
        private WTStaticTexture bg01;
        private WTStaticTexture bg02;
        private WTStaticTexture bg03;
        private WTStaticTexture bg04;

        public WTModuleGame()
        {
            ModuleType = TModuleTypes.Common;
        }

        /// <summary>
        /// The pause and score layers sit under GameTop and start hidden. The pause view is later
        /// placed on WTPauseLayer, and WTVictoryView shows WTScoreLayer itself.
        /// </summary>
        protected override void SetUpView(Base.View.TView view, Base.Controller.TController controller)
        {
            view.CreateBaseLayers();
            view.ShowLayer(TViewLayersNames.Game);

            view.AddLayer("WTPauseLayer", TViewLayersNames.GameTop, 1);
            view.HideLayer("WTPauseLayer");

            view.AddLayer("WTScoreLayer", TViewLayersNames.GameTop, 1);
            view.HideLayer("WTScoreLayer");
        }

        protected override void SetUpController(Base.Controller.TController controller)
        {
            _controller = controller;
            // This is the only subscription that outlives a level. clean never removes it, so each
            // later start event builds a fresh level.
            _controller.AddEventHandler("WTStartGameLevel", OnStartGameLevelEH);
        }

        private void OnStartGameLevelEH(object o, EventArgs args)
        {
            // The integer payload is the level number, which is passed on to the ship, rocket and
            // map models.
            WTStartGameLevel(o, args as IntegerEventArgs);
        }

        private void WTStartGameLevel(object sender, IntegerEventArgs e)
        {
            SpareGetCount = 0;
            SecretGetCount = 0;

            _controller.KeyboardClear();            

            // Writes the controller info to tmp0.xml through SaveList. clean writes tmp1.xml
            // before teardown and tmp2.xml after it, so the three files show the state at level
            // start and at both stages of teardown.
            var tsList = _controller.GetInfo();
            var file = new WTXMLFileSave("tmp0.xml", "Events", "Event", SaveList, tsList);
            file.Save();

            // BeginLoop is forwarded as WTBeginLoop for the lifetime of the level; clean removes
            // this handler.
            _controller.AddEventHandler("BeginLoop", WTBeginLoop);

            shipModel = new WTPlayerShipModel();
            shipModel.LevelNum = e.i;
            shipModel.SetEvents(_controller);


            //View
            mapView = new WTMapView(_controller);
            mapView.Show();

            hudView = new WTHudView(_controller);
            hudView.Show();

            rView = new WTRocketsView(_controller);
            rView.Show();

            pauseView = new WTPauseView(_controller);
            // The pause view is created hidden, and its layer was also hidden in SetUpView.
            pauseView.Hide();

            textsView = new WTTextView(_controller);
            textsView.Show();

            backgroundView = new WTBackgroundView(_controller);
            backgroundView.Show();

            particleView = new WTParticlesView(_controller);
            particleView.Show();

            //other models
            rocketsModel = new WTRocketsModel();
            rocketsModel.setLevel(e.i);
            rocketsModel.SetEvents(_controller);

            mapModel = new WTMapModel();
            mapModel.Level = e.i;
            mapModel.SetEvents(_controller);

            //AddObjects
            _controller.StartEvent("ViewAddObject", this,
                ViewObjectEventArgs.vObj(TViewLayersNames.Game, mapView));
            _controller.StartEvent("ViewAddObject", this,
                ViewObjectEventArgs.vObj(TViewLayersNames.Background, hudView));
            _controller.StartEvent("ViewAddObject", this,
                ViewObjectEventArgs.vObj(TViewLayersNames.Game, rView));
            _controller.StartEvent("ViewAddObject", this,
                ViewObjectEventArgs.vObj(TViewLayersNames.Game, textsView));
            _controller.StartEvent("ViewAddObject", this,
                ViewObjectEventArgs.vObj(TViewLayersNames.Game, backgroundView));
            _controller.StartEvent("ViewAddObject", this,
                ViewObjectEventArgs.vObj(TViewLayersNames.Game, particleView));

            _controller.StartEvent("ViewAddObject", this,
                ViewObjectEventArgs.vObj("WTPauseLayer", pauseView));

            timerModel = new WTTimerModel();
            timerModel.SetEvents(_controller);

            // This is raised only after every model here has called SetEvents, so any handler
            // those models registered is already in place.
            _controller.StartEvent("WTUpgradeSend", this, EventArgs.Empty);

            // These finish and pickup handlers are added once per level and removed again in
            // clean.
            _controller.AddEventHandler("WTLevelFinishVictory", LevelFinishVictory);
            _controller.AddEventHandler("WTLevelFinishRestart", LevelFinishRestart);
            _controller.AddEventHandler("WTLevelFinishExit", LevelFinishExit);
            _controller.AddEventHandler("WTSpareGet", SpareGet);
            _controller.AddEventHandler("WTSecretDone", SecretGet);

            //Backgrounds
            bg01 = new WTStaticTexture(_controller);
            // Show is called before Init, and each tile is then added to the Background layer like
            // the other views.
            bg01.Show();
            bg01.Init(305, -250, "WTBG01");
            _controller.StartEvent("ViewAddObject", this,
                ViewObjectEventArgs.vObj(TViewLayersNames.Background, bg01));

            bg02 = new WTStaticTexture(_controller);
            bg02.Show();
            bg02.Init(305, 270, "WTBG02");
            _controller.StartEvent("ViewAddObject", this,
                ViewObjectEventArgs.vObj(TViewLayersNames.Background, bg02));

            bg03 = new WTStaticTexture(_controller);
            bg03.Show();
            bg03.Init(-315, 270, "WTBG03");
            _controller.StartEvent("ViewAddObject", this,
                ViewObjectEventArgs.vObj(TViewLayersNames.Background, bg03));

            bg04 = new WTStaticTexture(_controller);
            bg04.Show();
            bg04.Init(-315, -250, "WTBG04");
            _controller.StartEvent("ViewAddObject", this,
                ViewObjectEventArgs.vObj(TViewLayersNames.Background, bg04));
        }

        private void SecretGet(object sender, EventArgs e)
        {
            SecretGetCount++;
        }

        private void SpareGet(object sender, EventArgs e)
        {
            SpareGetCount++;
        }

        private void WTBeginLoop(object sender, EventArgs e)
        {
            // Passes the same sender and args on under the WTBeginLoop name.
            _controller.StartEvent("WTBeginLoop", sender, e);
        }

        private void LevelFinishVictory(object sender, EventArgs e)
        {
            // tEA starts at zero. The Get event is expected to fill tEA.Time; the same object is
            // then sent to Set and read below as the level time.
            var tEA = TimeSpanEventArgs.Send(TimeSpan.Zero);
            _controller.StartEvent("WTLevelTimerValueGet", this, tEA);
            _controller.StartEvent("WTLevelTimerValueSet", this, tEA);
            // The victory view subscribes to WTLevelFinishScore in its constructor, so it is
            // created before that event is queued. No field holds it; its controller subscriptions
            // keep it alive.
            new WTVictoryView(_controller);
            var eventArgs = new WTVictoryViewEventArgs();
            // Level totals such as SparesAll come from the map model, and the collected counts
            // come from this module's counters.
            mapModel.FillVictoryEA(eventArgs);
            eventArgs.SecretsFounded = SecretGetCount;
            eventArgs.SparesGet = SpareGetCount;
            int spareScore = 0;
            // A SparesAll of 0 leaves spareScore at 0 and avoids the division. Otherwise the
            // collected share is scaled to 500 and truncated: 3 of 4 gives 0.75 * 500 = 375.
            if (eventArgs.SparesAll > 0)
            {
                spareScore = (int)(eventArgs.SparesGet * 1.0 / eventArgs.SparesAll * 500);
            }
            eventArgs.Time = tEA.Time;
            // Zero values hide these lines in WTVictoryView, which prints them only when they are
            // positive.
            eventArgs.CountShots = 0;
            eventArgs.PatronScore = 0;
            eventArgs.CountWallCrashes = 0;

            eventArgs.LevelNum = mapModel.Level;
            eventArgs.LevelScore = WTModule.Maps[eventArgs.LevelNum].MapScore;
            eventArgs.LevelTimeScore = 0;
            // This is the fallback message when no time threshold is beaten.
            eventArgs.LevelTimeScoreMsg = "Вы не справились за самое минимально требуемое время";
            // The checks run bronze, silver, gold, and each one that passes overwrites the last,
            // so the last threshold beaten wins. With thresholds 3:00, 2:00 and 1:30, a time of
            // 1:45 gets the silver score. An equal time does not qualify because the comparison is
            // strict.
            if (WTModule.Maps[eventArgs.LevelNum].MapTimeBronze > eventArgs.Time)
            {
                eventArgs.LevelTimeScore = WTModule.Maps[eventArgs.LevelNum].MapTimeBronzeScore;
                eventArgs.LevelTimeScoreMsg = "Бронзовое время прохождения";
            }
            if (WTModule.Maps[eventArgs.LevelNum].MapTimeSylver > eventArgs.Time)
            {
                eventArgs.LevelTimeScore = WTModule.Maps[eventArgs.LevelNum].MapTimeSylverScore;
                eventArgs.LevelTimeScoreMsg = "Серебрянное время прохождения";
            }
            if (WTModule.Maps[eventArgs.LevelNum].MapTimeGold > eventArgs.Time)
            {
                eventArgs.LevelTimeScore = WTModule.Maps[eventArgs.LevelNum].MapTimeGoldScore;
                eventArgs.LevelTimeScoreMsg = "Золотое время прохождения";
            }

            // Each secret is worth 100. For example, 2 secrets, spareScore 375, patron 0, level
            // score 1000 and time score 200 give 200 + 375 + 0 + 1000 + 200 = 1775.
            eventArgs.TotalScore = eventArgs.SecretsFounded*100 + spareScore + eventArgs.PatronScore + eventArgs.LevelScore + eventArgs.LevelTimeScore;

            // FullEnding is true only when no map has a zero MapTimeBest. An empty map list also
            // gives true.
            bool all = true;
            foreach (WTMapInfo map in WTModule.Maps)
            {
                if (map.MapTimeBest == TimeSpan.Zero)
                {
                    all = false;
                    break;
                }
            }
            eventArgs.FullEnding = all;
            var intScore = IntegerEventArgs.Send(eventArgs.TotalScore);
            _controller.StartEvent("WTScoreAdd", this, intScore);
            // The breakdown goes into the controller's operative store, not a direct StartEvent,
            // and is delivered to the WTVictoryView created above.
            _controller.AddToOperativeStore(this, StoredEventEventArgs.Stored("WTLevelFinishScore", this, eventArgs));
            // Teardown runs straight away. WTVictoryView is not in clean's list and stays until
            // WTLevelFinished.
            clean();
        }

        /// <summary>
        /// Restart only resets the counters; the models, views and handlers of the level stay in
        /// place.
        /// </summary>
        private void LevelFinishRestart(object sender, EventArgs e)
        {
            SecretGetCount = 0;
            SpareGetCount = 0;
        }

        private void LevelFinishExit(object sender, EventArgs e)
        {
            // WTLevelFinished is also the event WTVictoryView listens on to remove itself.
            _controller.AddToOperativeStore(this, StoredEventEventArgs.Stored("WTLevelFinished", this, EventArgs.Empty));
            clean();
        }

        /// <summary>
        /// Order: snapshot, remove the views from their layers, clear each object's links and null
        /// its field, unsubscribe, then snapshot again. After this every level field is null until
        /// the next WTStartGameLevel builds them again.
        /// </summary>
        private void clean()
        {
            var tsList = _controller.GetInfo();
            var file = new WTXMLFileSave("tmp1.xml", "Events", "Event", SaveList, tsList);
            file.Save();


            //скрыть вьюхи и удалить их
            _controller.StartEvent("ViewDelObject", this,
                ViewObjectEventArgs.vObj(TViewLayersNames.Game, mapView));
            _controller.StartEvent("ViewDelObject", this,
                ViewObjectEventArgs.vObj(TViewLayersNames.Background, hudView));
            _controller.StartEvent("ViewDelObject", this,
                ViewObjectEventArgs.vObj(TViewLayersNames.Game, rView));
            _controller.StartEvent("ViewDelObject", this,
                ViewObjectEventArgs.vObj(TViewLayersNames.Game, textsView));
            _controller.StartEvent("ViewDelObject", this,
                ViewObjectEventArgs.vObj(TViewLayersNames.Game, backgroundView));
            _controller.StartEvent("ViewDelObject", this,
                ViewObjectEventArgs.vObj(TViewLayersNames.Game, particleView));

            _controller.StartEvent("ViewDelObject", this,
                ViewObjectEventArgs.vObj("WTPauseLayer", pauseView));

            _controller.StartEvent("ViewDelObject", this,
                ViewObjectEventArgs.vObj(TViewLayersNames.Background, bg01));
            _controller.StartEvent("ViewDelObject", this,
                ViewObjectEventArgs.vObj(TViewLayersNames.Background, bg02));
            _controller.StartEvent("ViewDelObject", this,
                ViewObjectEventArgs.vObj(TViewLayersNames.Background, bg03));
            _controller.StartEvent("ViewDelObject", this,
                ViewObjectEventArgs.vObj(TViewLayersNames.Background, bg04));

            //уничтожить модель
            mapModel.ClearLinks();
            mapModel = null;

            hudView.ClearLinks();
            hudView = null;

            shipModel.ClearLinks();
            shipModel = null;

            mapView.ClearLinks();
            mapView = null;

            rocketsModel.ClearLinks();
            rocketsModel = null;

            rView.ClearLinks();
            rView = null;

            textsView.ClearLinks();
            textsView = null;

            backgroundView.ClearLinks();
            backgroundView = null;

            particleView.ClearLinks();
            particleView = null;

            pauseView.ClearLinks();
            pauseView = null;

            timerModel.ClearLinks();
            timerModel = null;

            bg01.ClearLinks();
            bg01 = null;
            bg02.ClearLinks();
            bg02 = null;
            bg03.ClearLinks();
            bg03 = null;
            bg04.ClearLinks();
            bg04 = null;

            _controller.RemoveEventHandler("WTLevelFinishVictory", LevelFinishVictory);
            _controller.RemoveEventHandler("WTLevelFinishRestart", LevelFinishRestart);
            _controller.RemoveEventHandler("WTLevelFinishExit", LevelFinishExit);
            _controller.RemoveEventHandler("BeginLoop", WTBeginLoop);

            _controller.RemoveEventHandler("WTSpareGet", SpareGet);
            _controller.RemoveEventHandler("WTSecretDone", SecretGet);

            tsList = _controller.GetInfo();
            file = new WTXMLFileSave("tmp2.xml", "Events", "Event", SaveList, tsList);
            file.Save();
        }

        private void SaveList(XmlDocument document, XmlNode node, object obj)
        {
            // Each item handed to this callback is cast to string, so a non-string item throws
            // InvalidCastException. Its value is written as a count attribute on the node.
            WTXMLFileSave.AddAttribute(document, node, "count", (string)obj);
        }
    }
}

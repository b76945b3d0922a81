/*
 * Shows a splash screen and then hands control to the walk-through by way of controller events.
 * Setup registers two handlers and puts a SplashStart event into the controller's operative store.
 * The SplashStart handler shows a splash view and asks for it to be added to the Game layer, and
 * the SplashEnded handler fires WTStart. Each handler unregisters itself first, so a repeated
 * event does nothing.
 */
using System;
using System.Windows.Forms;
using Base;
using Base.Controller;
using Base.Controller.Events;
using Base.View;
using VisualizationDebug.WalkThrough;

namespace VisualizationDebug
{
	class DirectorModule : TModule
	{
		public DirectorModule()
		{
			ModuleType = TModuleTypes.Notification;
		}

		protected override void SetUpView(TView view, TController controller)
		{
			view.CreateBaseLayers();
			view.ShowLayer(TViewLayersNames.Game);
			view.ShowLayer(TViewLayersNames.Background);
		}

		protected override void SetUpController(TController controller)
		{
			controller.AddEventHandler("SplashEnded", splashEnded);
			controller.AddEventHandler("SplashStart", splashStart);
			// Handlers must be registered before this event is stored.
			controller.AddToOperativeStore("SplashStart", StoredEventEventArgs.Stored("SplashStart", this, EventArgs.Empty));
		}

		void splashStart(object sender, EventArgs e)
		{
			_controller.RemoveEventHandler("SplashStart", splashStart);
			SplashView splash = new SplashView(_controller);
			splash.Show();
			_controller.StartEvent("ViewAddObject", this, ViewObjectEventArgs.vObj(TViewLayersNames.Game, splash));
		}

		void splashEnded(object sender, EventArgs e)
		{
			_controller.RemoveEventHandler("SplashEnded", splashEnded);
			_controller.StartEvent("WTStart", this, EventArgs.Empty);
		}
	}
}

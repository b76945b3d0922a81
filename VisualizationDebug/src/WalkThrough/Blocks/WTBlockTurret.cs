/*
 * Fires bullets in the four axis directions on a repeating timer, driven by controller events
 * whose names end in the block's code number. Init or Reset registers the shoot and unpause
 * handlers and stores the first shoot event. Each shot schedules the next shot and a one-second
 * unpause. Delete removes the handlers and pending events before the base cleanup.
 */
using System;
using Base;
using Base.Controller;
using Base.Controller.Events;

namespace VisualizationDebug.WalkThrough.Blocks
{
	/// <summary>
	/// Description of WTBlockTurret.
	/// </summary>
	[Serializable]
	class WTBlockTurret : WTBlockMove
	{
		public WTBlockTurret()
		{
		}
	    /// <summary>
	    /// Set when a shot fires and cleared one second later, so any further shoot events for this
	    /// code arriving in between are ignored.
	    /// </summary>
	    private bool pause;
		public Int32 CodeNum { get; private set; }

	    public void Init(Int32 oxf, Int32 oyf, int code, int seconds, int TimeToLive)
	    {
	        Init(oxf, oyf);
	        InitReset(code, seconds, TimeToLive);
	    }

	    void InitReset(Int32 code, int seconds, int TimeToLive)
	    {
            CodeNum=code;
            secs = seconds;
            ttl = TimeToLive;
            pause = false;

            // With zero seconds nothing is registered or stored, so the turret never fires.
            if (secs != 0)
            {
                _controller.AddEventHandler("WTShoot" + CodeNum, new EventHandler<EventArgs>(Shoot));
                _controller.AddEventHandler("WTShootUnPause" + CodeNum, new EventHandler<EventArgs>(UnPause));
                _controller.AddToOperativeStore(this, StoredEventEventArgs.Stored("WTShoot" + CodeNum, this, EventArgs.Empty));
            }
		}
		
		private void UnPause(object sender, EventArgs e)
		{
			pause=false;
		}

        
        private int secs=1;
        int ttl=0;
		void Shoot(object Sender, EventArgs eventArgs)
		{
		    if (pause) return;
            pause = true;
            _controller.AddToStore(this, StoredEventEventArgs.StoredSeconds(1, "WTShootUnPause" + CodeNum, this, EventArgs.Empty));
			// Rescheduling from inside the handler keeps the cycle going: with secs 3, a volley
			// fires every 3 seconds until Delete removes the pending event.
			_controller.AddToStore(this, StoredEventEventArgs.StoredSeconds(secs, "WTShoot" + CodeNum, this, EventArgs.Empty));
			ShootBullet(1,0);
			ShootBullet(-1,0);
			ShootBullet(0,1);
			ShootBullet(0,-1);
		}
		
		void ShootBullet(Int32 directionX, Int32 directionY)
		{
			WTBlockShoot wtBlockBullet=new WTBlockShoot();
			wtBlockBullet.InitBase(_controller, mapCoordX+offsetX, mapCoordY+offsetY, WTTypeBlocks.Bullet);
			wtBlockBullet.Init(directionX, directionY, ttl);
			_controller.StartEvent("WTBlockAdd", this, WTMapObjectEventArgs.send(wtBlockBullet));
		}
		
		public override void Reset(Base.Controller.TController controller, bool global)
		{
			base.Reset (controller, global);
			
			// Re-runs the registration with the stored values after the base reset.
			InitReset(CodeNum, secs, ttl);
		}
		
		public override void Delete()
		{
			_controller.RemoveEventHandler("WTShoot"+CodeNum, new EventHandler<EventArgs>(Shoot));
			_controller.RemoveEventHandler("WTShootUnPause" + CodeNum, new EventHandler<EventArgs>(UnPause));
			_controller.RemoveEvent("WTShootUnPause" + CodeNum);
			_controller.RemoveEvent("WTShoot"+CodeNum);
			
			base.Delete();
		}		
	}
}

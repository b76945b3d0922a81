/*
 * Holds the player ship's position, velocity, health, energy, score and upgrade state, and changes
 * them only in response to named controller events. SetEvents must run first, because it stores
 * the controller and registers the handlers; ClearLinks removes them and drops the controller. On
 * each WTBeginLoop tick the ship moves by its velocity, the velocity decays, and the new position
 * is published, while key presses add velocity with a 200 ms lockout per direction. Collision and
 * upgrade events go through EnergyChange and HealthChange, which scale the amounts and schedule a
 * level restart when health runs out.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Base.Controller;
using Base.Controller.Events;
using Base.Model;

namespace VisualizationDebug.WalkThrough
{
    internal class WTPlayerShipModel : TModelObject
    {

        public int health
        {
            get { return _health; }
            private set { _health = value; }
        }
        private int _health = 0;
        public int healthMax
        {
            get { return _healthMax; }
            private set { _healthMax = value; }
        }
        private int _healthMax = 0;
        public int healthInc
        {
            get { return _healthInc; }
            private set { _healthInc = value; }
        }
        private int _healthInc = 0;

        public double posX
        {
            get { return _posX; }
            private set { _posX = value; }
        }
        private double _posX = 0.0;
        public double posY
        {
            get { return _posY; }
            private set { _posY = value; }
        }
        private double _posY = 0.0;
        public double oldPosX
        {
            get { return _oldPosX; }
            private set { _oldPosX = value; }
        }
        private double _oldPosX = 0.0;
        public double oldPosY
        {
            get { return _oldPosY; }
            private set { _oldPosY = value; }
        }
        private double _oldPosY = 0.0;
        public int Score
        {
            get { return _score; }
            private set { _score = value; }
        }
        private int _score = 0;
        public int ScorePool
        {
            get { return _scorePool; }
            private set { _scorePool = value; }
        }
        private int _scorePool = 0;

        #region *****  Спидометры  *****

        /// <summary>
        /// Velocity in units per WTBeginLoop tick. Keyboard and PlayerShipPush add to it, and
        /// MoveShip applies it and decays it.
        /// </summary>
        private float speedX = 0.0f;
        public float oldSpeedX = 0.0f;
        public float speedY = 0.0f;
        public float oldSpeedY = 0.0f;

        #endregion


        /// <summary> Пауза вправо.</summary>
        private bool pauseXPlus = false;

        /// <summary> Пауза влево.</summary>
        private bool pauseXMinus = false;

        /// <summary> Пауза вниз.</summary>
        private bool pauseYPlus = false;

        /// <summary> Пауза вверх.</summary>
        private bool pauseYMinus = false;

        private int healthOld = 0;

        /// <summary>
        /// Velocity added by each accepted key press in one direction.
        /// </summary>
        private const float speedShift = 6.0f;

        private TController _controller;

        /// <summary>
        /// Percentage applied to health losses before the level scaling; 100 leaves a loss
        /// unchanged.
        /// </summary>
        private int factorHealthDecrease = 100;

        /// <summary>
        /// Percentage applied to health gains; 100 leaves a gain unchanged.
        /// </summary>
        private int factorHealthIncrease = 100;

        /// <summary>
        /// Energy pays for shield, absorber and airbag use and absorbs damage; any drop below 1
        /// spills over into health.
        /// </summary>
        private int Energy;
        private int EnergyMax;
        private int EnergyInc;

        private bool paused;

        /// <summary>
        /// Seconds from airbag activation until it can be used again, counted from the same moment
        /// as AirBagTime.
        /// </summary>
        private int AirBagTimePause = 60;
        /// <summary>
        /// Percentage cut applied to every energy loss; each Optim upgrade adds 15.
        /// </summary>
        private int EnergyDecreaseFactor;
        /// <summary>
        /// Seconds the airbag stays active once triggered; 0 means no airbag upgrade is installed.
        /// </summary>
        private int AirBagTime;
        private bool AirBagInUse;
        private bool AirBagCanUse;
        private bool BulletDel1;
        private bool BulletDel1Used;
        private bool ShieldActivated;
        /// <summary>
        /// Levels below 5 scale down negative health and energy changes; at the default of 50 no
        /// such scaling happens.
        /// </summary>
        public int LevelNum = 50;

        /// <summary>
        /// Keeps a death from scheduling more than one restart until InitShipParams clears it.
        /// </summary>
        private bool _restarted;

        #region ***** Event Handlers *****
        /// <summary>
        /// These wrappers adapt the controller's untyped handlers to typed ones; `as` yields null
        /// when the args have another type.
        /// </summary>
        private void KeyboardEH(object o, EventArgs args)
        {
            Keyboard(o, args as InputEventArgs);
        }
        private void PlayerShipMoveToRelativeEH(object o, EventArgs args)
        {
            PlayerShipMoveToRelative(o, args as PointEventArgs);
        }
        private void PlayerShipPushEH(object o, EventArgs args)
        {
            PlayerShipPush(o, args as PointEventArgs);
        }
        private void PlayerShipScore2EH(object o, EventArgs args)
        {
            PlayerShipScore2(o, args as IntegerEventArgs);
        }
        private void PlayerShipScoreEH(object o, EventArgs args)
        {
            PlayerShipScore(o, args as IntegerEventArgs);
        }
        private void UpgradeUpdateEH(object o, EventArgs args)
        {
            UpgradeUpdate(o, args as WTUpgradesEventArgs);
        }
        private void EnergyChangeEH(object o, EventArgs args)
        {
            EnergyChange(o, args as WTPlayerEnergyEventArgs);
        }
        private void HealthChangeEH(object o, EventArgs args)
        {
            HealthChange(o, args as IntegerEventArgs);
        }
        #endregion

        #region ***** Init/Clear Events *****
        /// <summary>
        /// Resets the upgrade-derived values and the per-life values before any handler is
        /// registered. WTPlayerShipRegen is not registered here; UpgradeUpdate adds it.
        /// </summary>
        public override void SetEvents(TController controller)
        {
            _controller = controller;

            healthMax = 100;
            healthInc = 0;
            EnergyMax = 100;
            EnergyInc = 0;
            EnergyDecreaseFactor = 0;
            AirBagTime = 0;
            AirBagInUse = false;
            AirBagCanUse = true;
            BulletDel1 = false;
            BulletDel1Used = false;
            ShieldActivated = false;
            paused = false;

            // Must come after _controller is assigned, because InitShipParams raises events
            // through it.
            InitShipParams(this, EventArgs.Empty);

            _controller.AddEventHandler(@"Keyboard", KeyboardEH);
            _controller.AddEventHandler(@"WTBeginLoop", MoveShip);
            _controller.AddEventHandler(@"WTPlayerShipStop", ShipStop);
            _controller.AddEventHandler(@"UnPauseYMinus", UnPauseYMinus);
            _controller.AddEventHandler(@"UnPauseYPlus", UnPauseYPlus);
            _controller.AddEventHandler(@"UnPauseXMinus", UnPauseXMinus);
            _controller.AddEventHandler(@"UnPauseXPlus", UnPauseXPlus);
            _controller.AddEventHandler(@"WTPlayerShipResetPos", ShipResetPos);
            _controller.AddEventHandler(@"WTShipCollision", CollisionSet);
            _controller.AddEventHandler(@"WTShipCollisionBullet", CollisionBulletSet);
            _controller.AddEventHandler(@"WTPlayerHealthChange", HealthChangeEH);
            _controller.AddEventHandler(@"WTPlayerEnergyChange", EnergyChangeEH);
            _controller.AddEventHandler(@"WTLevelFinishRestart", InitShipParams);
            _controller.AddEventHandler(@"WTUpgradeUpdate", UpgradeUpdateEH);
            _controller.AddEventHandler(@"WTPlayerShipScore", PlayerShipScoreEH);
            _controller.AddEventHandler(@"WTPlayerShipScore2", PlayerShipScore2EH);
            _controller.AddEventHandler(@"WTPlayerShipPush", PlayerShipPushEH);
            _controller.AddEventHandler(@"WTPlayerShipMoveTo", PlayerShipMoveToRelativeEH);
            _controller.AddEventHandler(@"WTPlayerShipAirBagUsed", ShipAirBagUsed);
            _controller.AddEventHandler(@"WTPlayerShipAirBagCanUse", ShipAirBagCanUse);
            _controller.AddEventHandler(@"WTPlayerShipBulletDel1Used", ShipBulletDel1Used);
            _controller.AddEventHandler(@"WTPause", WTPaused);
            _controller.AddEventHandler(@"WTUnPause", WTUnPaused);
        }

        /// <summary>
        /// Also removes the WTPlayerShipRegen handler that only UpgradeUpdate may have added. After
        /// this, _controller is null.
        /// </summary>
        public override void ClearLinks()
        {
            _controller.RemoveEventHandler(@"Keyboard", KeyboardEH);
            _controller.RemoveEventHandler(@"WTBeginLoop", MoveShip);
            _controller.RemoveEventHandler(@"WTPlayerShipStop", ShipStop);
            _controller.RemoveEventHandler(@"UnPauseYMinus", UnPauseYMinus);
            _controller.RemoveEventHandler(@"UnPauseYPlus", UnPauseYPlus);
            _controller.RemoveEventHandler(@"UnPauseXMinus", UnPauseXMinus);
            _controller.RemoveEventHandler(@"UnPauseXPlus", UnPauseXPlus);
            _controller.RemoveEventHandler(@"WTPlayerShipResetPos", ShipResetPos);
            _controller.RemoveEventHandler(@"WTShipCollision", CollisionSet);
            _controller.RemoveEventHandler(@"WTShipCollisionBullet", CollisionBulletSet);
            _controller.RemoveEventHandler(@"WTPlayerHealthChange", HealthChangeEH);
            _controller.RemoveEventHandler(@"WTPlayerEnergyChange", EnergyChangeEH);
            _controller.RemoveEventHandler(@"WTLevelFinishRestart", InitShipParams);
            _controller.RemoveEventHandler(@"WTUpgradeUpdate", UpgradeUpdateEH);
            _controller.RemoveEventHandler(@"WTPlayerShipScore", PlayerShipScoreEH);
            _controller.RemoveEventHandler(@"WTPlayerShipScore2", PlayerShipScore2EH);
            _controller.RemoveEventHandler(@"WTPlayerShipPush", PlayerShipPushEH);
            _controller.RemoveEventHandler(@"WTPlayerShipMoveTo", PlayerShipMoveToRelativeEH);
            _controller.RemoveEventHandler(@"WTPlayerShipAirBagUsed", ShipAirBagUsed);
            _controller.RemoveEventHandler(@"WTPlayerShipAirBagCanUse", ShipAirBagCanUse);
            _controller.RemoveEventHandler(@"WTPlayerShipBulletDel1Used", ShipBulletDel1Used);
            _controller.RemoveEventHandler(@"WTPlayerShipRegen", Regeneration);
            _controller.RemoveEventHandler(@"WTPause", WTPaused);
            _controller.RemoveEventHandler(@"WTUnPause", WTUnPaused);

            _controller = null;
        }
        #endregion

        private void WTUnPaused(object sender, EventArgs e)
        {
            paused = false;
            _controller.AddEventHandler(@"WTBeginLoop", MoveShip);
            _controller.AddEventHandler(@"Keyboard", KeyboardEH);
        }

        /// <summary>
        /// Stops movement and input only. Scheduled events keep firing, which is why Regeneration
        /// checks `paused` itself.
        /// </summary>
        private void WTPaused(object sender, EventArgs e)
        {
            paused = true;
            _controller.RemoveEventHandler(@"WTBeginLoop", MoveShip);
            _controller.RemoveEventHandler(@"Keyboard", KeyboardEH);
        }

        /// <summary>
        /// Fired 60 seconds after a bullet is absorbed, so the absorber works at most once per
        /// minute.
        /// </summary>
        private void ShipBulletDel1Used(object sender, EventArgs e)
        {
            BulletDel1Used = false;
        }

        /// <summary>
        /// Fired AirBagTimePause seconds after activation. The airbag is usable again whether or
        /// not it was still active.
        /// </summary>
        private void ShipAirBagCanUse(object sender, EventArgs e)
        {
            AirBagCanUse = true;
            _controller.StartEvent(@"WTUpgradeUpdateHUD", this, WTUpgradesHUDEventArgs.SendState(EnumUpgrades.AirBag, UpgradesState.Present));
            _controller.StartEvent(@"WTTextViewAdd", this, WTTextViewEventArgs.Send(Color.White, @"Воздушная подушка доступна", 500));
        }

        /// <summary>
        /// Fired AirBagTime seconds after activation and ends the window in which asteroid hits
        /// cost only 1 health.
        /// </summary>
        private void ShipAirBagUsed(object sender, EventArgs e)
        {
            AirBagInUse = false;
            _controller.StartEvent(@"WTUpgradeUpdateHUD", this, WTUpgradesHUDEventArgs.SendState(EnumUpgrades.AirBag, UpgradesState.Stopped));
            _controller.StartEvent(@"WTTextViewAdd", this, WTTextViewEventArgs.Send(Color.White, @"Воздушная подушка отключена", 500));
        }

        /// <summary>
        /// Adds an impulse to the velocity; MoveShip's decay then spreads it over the following
        /// ticks.
        /// </summary>
        private void PlayerShipPush(object sender, PointEventArgs pointEventArgs)
        {
            speedX += pointEventArgs.Pt.X;
            speedY += pointEventArgs.Pt.Y;
        }

        /// <summary>
        /// Moves the old position with the new one, so a later ShipStop does not snap back across
        /// the jump.
        /// </summary>
        private void PlayerShipMoveToRelative(object sender, PointEventArgs pea)
        {
            posX += pea.Pt.X;
            posY += pea.Pt.Y;
            oldPosX = posX;
            oldPosY = posY;
        }

        /// <summary>
        /// A negative balance turns into forced energy damage of the same size. For example, pool
        /// 10 plus -30 gives -20, which becomes Damage(-20), and the pool resets to 0.
        /// </summary>
        private void PlayerShipScore2(object sender, IntegerEventArgs iea)
        {
            ScorePool += iea.i;
            if (ScorePool < 0)
            {
                EnergyChange(this, WTPlayerEnergyEventArgs.Damage(ScorePool));
                ScorePool = 0;
            }
        }
        private void PlayerShipScore(object sender, IntegerEventArgs iea)
        {
            Score += iea.i;
        }

        /// <summary>
        /// Also handles WTLevelFinishRestart. It restores position, health and energy to 100 rather
        /// than to healthMax or EnergyMax, re-arms the airbag and clears _restarted.
        /// Upgrade-derived values are kept.
        /// </summary>
        private void InitShipParams(object sender, EventArgs e)
        {
            posX = 0.0;
            posY = 0.0;
            AirBagInUse = false;
            AirBagCanUse = true;
            // The HUD shows the airbag only if an upgrade has granted it time.
            if (AirBagTime > 0)
            {
                _controller.StartEvent(@"WTUpgradeUpdateHUD", this, WTUpgradesHUDEventArgs.SendState(EnumUpgrades.AirBag, UpgradesState.Present));
            }
            health = 100;
            Energy = 100;
            _restarted = false;
            _controller.StartEvent(@"WTPlayerHealth", this, IntegerEventArgs.Send(health));
            _controller.StartEvent(@"WTPlayerEnergy", this, IntegerEventArgs.Send(Energy));
        }

        /// <summary>
        /// A shield, if present, is tried first for 20 energy per hit, and the one-shot absorber is
        /// then never tried. Without a shield, the absorber costs 50 energy. If neither pays, 150
        /// energy damage is forced through. For example, with Energy 100, LevelNum 50 and
        /// EnergyDecreaseFactor 0, Energy drops to -50, and the remaining -50 goes into
        /// HealthChange.
        /// </summary>
        private void CollisionBulletSet(object sender, EventArgs e)
        {
            // Попадание pulemet
            bool toDamage = true;
            WTPlayerEnergyEventArgs ea;
            if (ShieldActivated)
            {
                ea = WTPlayerEnergyEventArgs.Use(-20);
                EnergyChange(this, ea);
                // Use requests are refused when energy is short, so IsDone decides whether the hit
                // was blocked.
                if (ea.IsDone)
                    toDamage = false;
            }
            else
            {
                if (BulletDel1 && !BulletDel1Used)
                {
                    ea = WTPlayerEnergyEventArgs.Use(-50);
                    EnergyChange(this, ea);
                    if (ea.IsDone)
                    {
                        BulletDel1Used = true;
                        toDamage = false;
                        _controller.AddToStore(this, StoredEventEventArgs.StoredSeconds(60, @"WTPlayerShipBulletDel1Used", this, EventArgs.Empty));
                        _controller.StartEvent(@"WTTextViewAdd", this, WTTextViewEventArgs.Send(Color.White, @"Снаряд поглощён", 500));
                    }
                }
            }

            if (toDamage)
            {
                ea = WTPlayerEnergyEventArgs.Damage(-150);
                EnergyChange(this, ea);
                _controller.StartEvent(@"WTTextViewAdd", this, WTTextViewEventArgs.Send(Color.Red, @"В корабль попал снаряд", 500));
            }
        }

        /// <summary>
        /// The airbag activates only when it is off cooldown and has been granted time, and only if
        /// 40 energy can be paid. Both timers start at that moment.
        /// </summary>
        private void CollisionSet(object sender, EventArgs e)
        {
            // Попадание Asteroid
            // если воздушная подушка не израсходована
            //   поглощаем повреждение (по времени)
            // отнимаем здоровье / энергию
            if (AirBagCanUse && AirBagTime > 0)
            {
                WTPlayerEnergyEventArgs ea = WTPlayerEnergyEventArgs.Use(-40);
                EnergyChange(this, ea);
                if (ea.IsDone)
                {
                    AirBagCanUse = false;
                    AirBagInUse = true;
                    _controller.AddToStore(this, StoredEventEventArgs.StoredSeconds(AirBagTime, @"WTPlayerShipAirBagUsed", this, EventArgs.Empty));
                    _controller.AddToStore(this, StoredEventEventArgs.StoredSeconds(AirBagTimePause, @"WTPlayerShipAirBagCanUse", this, EventArgs.Empty));
                    _controller.StartEvent(@"WTUpgradeUpdateHUD", this, WTUpgradesHUDEventArgs.SendState(EnumUpgrades.AirBag, UpgradesState.InUse));
                    _controller.StartEvent(@"WTTextViewAdd", this, WTTextViewEventArgs.Send(Color.White, @"Воздушная подушка активирована", 500));
                }
            }
            // The flag is checked after the possible activation, so the hit that triggers the
            // airbag already costs only 1 health instead of 80.
            if (AirBagInUse)
            {
                HealthChange(this, IntegerEventArgs.Send(-1));
            }
            else
            {
                HealthChange(this, IntegerEventArgs.Send(-80));
            }
        }

        /// <summary>
        /// A loss is first scaled by factorHealthDecrease and then, below level 5, by
        /// (LevelNum+1)*20 percent. At LevelNum 2, -80 becomes 3*20*-80/100 = -48. Integer division
        /// truncates toward zero, so -1 at level 0 becomes 20*-1/100 = 0.
        /// </summary>
        private void HealthChange(object sender, IntegerEventArgs integerEventArgs)
        {
            int iHealthChange = integerEventArgs.i;
            if (iHealthChange == 0)
                return;

            // коррекция повреждения уровнем
            if (iHealthChange < 0)
            {
                iHealthChange = factorHealthDecrease * iHealthChange / 100;
                if (LevelNum < 5)
                {
                    iHealthChange = (LevelNum + 1) * 2 * 10 * iHealthChange / 100;
                }
            }
            if (iHealthChange > 0)
            {
                iHealthChange = factorHealthIncrease * iHealthChange / 100;
            }

            health += iHealthChange;
            // Only the upper bound is clamped; health may go negative, and the check below treats
            // anything under 1 as dead.
            if (health > healthMax) health = healthMax;

            healthOld = health;
            _controller.StartEvent(@"WTPlayerHealth", this, IntegerEventArgs.Send(health));

            // The restart goes through the operative store, and InitShipParams later restores
            // health and clears _restarted.
            if (health < 1)
            {
                // мертв - создать событие перезапуска уровня
                if (!_restarted)
                {
                    _restarted = true;
                    _controller.AddToOperativeStore(this, StoredEventEventArgs.Stored(@"WTLevelFinishRestart", this, EventArgs.Empty));
                    _controller.StartEvent(@"WTTextViewAdd", this, WTTextViewEventArgs.Send(Color.White, @"Корабль уничтожен. Перезапуск уровня", 800));
                }
            }
        }

        /// <summary>
        /// Gains skip all scaling and are capped at EnergyMax. A loss is scaled by level, then
        /// reduced by EnergyDecreaseFactor percent. A Use request is refused without Done when
        /// energy cannot cover it, while Damage always applies. For example, Use(-40) with factor
        /// 15 costs -34, so it is refused at Energy 30.
        /// </summary>
        private void EnergyChange(object sender, WTPlayerEnergyEventArgs energyEventArgs)
        {
            int energyChange = energyEventArgs.EnergyDecrease;
            if (energyChange == 0)
                return;

            // коррекция повреждения уровнем
            if (energyChange < 0)
            {
                if (LevelNum < 5)
                {
                    energyChange = (LevelNum + 1) * 2 * 10 * energyChange / 100;
                }
                // потеря энергии по апгрейду
                energyChange = (100 - EnergyDecreaseFactor) * energyChange / 100;

                // не хватает энергии
                if ((-energyChange) > Energy && !energyEventArgs.IsDamage)
                {
                    return ;
                }
            }

            // подтвердить выполнение
            energyEventArgs.Done();
            Energy += energyChange;
            if (Energy > EnergyMax) Energy = EnergyMax;

            // повреждения корпуса от нехватки энергии
            if (Energy < 1)
            {
                HealthChange(this, IntegerEventArgs.Send(Energy));
                Energy = 0;
            }

            _controller.StartEvent(@"WTPlayerEnergy", this, IntegerEventArgs.Send(Energy));
        }

        /// <summary>
        /// Reschedules itself every 500 ms even while paused, so the chain keeps running once
        /// started. A second Regeneration upgrade starts no second chain.
        /// </summary>
        private void Regeneration(object sender, EventArgs e)
        {
            // пока на паузе - регенерация не идет
            if (!paused)
            {
                HealthChange(this, IntegerEventArgs.Send(healthInc));
                // Damage is used so the gain is never refused. EnergyInc is built up by positive
                // upgrades, so this adds energy.
                EnergyChange(this, WTPlayerEnergyEventArgs.Damage(EnergyInc));
            }
            _controller.AddToStore(this, StoredEventEventArgs.StoredMilliseconds(500, @"WTPlayerShipRegen", this, EventArgs.Empty));
        }

        /// <summary>
        /// Only installed upgrades (IsSetted) change anything. The numeric effects add up, so a
        /// repeated event for the same upgrade stacks again. Regeneration is guarded by healthInc
        /// == 0, so it starts only one chain.
        /// </summary>
        private void UpgradeUpdate(object sender, WTUpgradesEventArgs uea)
        {
            switch (uea.Upgrade.UpgradeType)
            {
                case EnumUpgrades.Regeneration:
                    if (uea.Upgrade.IsSetted && healthInc == 0)
                    {
                        // One health every 500 ms, that is two per second, before
                        // factorHealthIncrease.
                        healthInc = 1;
                        _controller.AddEventHandler(@"WTPlayerShipRegen", Regeneration);
                        Regeneration(this, EventArgs.Empty);
                    }
                    break;
                case EnumUpgrades.Kadmium:
                    if (uea.Upgrade.IsSetted)
                    {
                        EnergyMax += 50;
                    }
                    break;
                case EnumUpgrades.Molibden:
                    if (uea.Upgrade.IsSetted)
                    {
                        EnergyMax += 100;
                        EnergyInc += 1;
                    }
                    break;
                case EnumUpgrades.Optim:
                    if (uea.Upgrade.IsSetted)
                    {
                        EnergyDecreaseFactor += 15;
                        EnergyInc += 2;
                    }
                    break;
                case EnumUpgrades.AutoPilot:
                    if (uea.Upgrade.IsSetted)
                    {
                        // Gives both airbag time and the one-shot bullet absorber that
                        // CollisionBulletSet checks.
                        AirBagTime += 10;
                        BulletDel1 = true;
                    }
                    break;
                case EnumUpgrades.AirBag:
                    if (uea.Upgrade.IsSetted)
                    {
                        AirBagTime += 10;
                        _controller.StartEvent(@"WTUpgradeUpdateHUD", this, WTUpgradesHUDEventArgs.SendState(EnumUpgrades.AirBag, UpgradesState.Present));

                    }
                    break;
                case EnumUpgrades.Shield:
                    if (uea.Upgrade.IsSetted)
                    {
                        ShieldActivated = true;
                        _controller.StartEvent(@"WTUpgradeUpdateHUD", this, WTUpgradesHUDEventArgs.SendState(EnumUpgrades.Shield, UpgradesState.Present));
                    }
                    break;
            }
        }

        /// <summary>
        /// Leaves velocity and the old position untouched, so the ship keeps drifting from the
        /// origin.
        /// </summary>
        private void ShipResetPos(object sender, EventArgs e)
        {
            posX = 0.0;
            posY = 0.0;
        }

        #region ***** Пауза между нажатиями*****

        /// <summary>
        /// These handlers run 200 ms after SetPause locks a direction and re-enable that key.
        /// </summary>
        private void UnPauseXPlus(object sender, EventArgs e)
        {
            pauseXPlus = false;
        }
        private void UnPauseXMinus(object sender, EventArgs e)
        {
            pauseXMinus = false;
        }
        private void UnPauseYPlus(object sender, EventArgs e)
        {
            pauseYPlus = false;
        }
        private void UnPauseYMinus(object sender, EventArgs e)
        {
            pauseYMinus = false;
        }

        #endregion

        /// <summary>
        /// Undoes the last MoveShip step by restoring the old position, and zeroes every velocity
        /// so no drift follows.
        /// </summary>
        private void ShipStop(object sender, EventArgs e)
        {
            posX = oldPosX;
            posY = oldPosY;
            speedX = 0.0f;
            speedY = 0.0f;
            oldSpeedX = 0.0f;
            oldSpeedY = 0.0f;
        }

        /// <summary>
        /// Each tick adds the velocity, then removes 1/15 of it. The ship stops once that decrement
        /// falls below 0.1, that is, once the speed is under 1.5. A single key press of 6 shrinks
        /// as 6*(14/15)^n and stops after about 21 ticks.
        /// </summary>
        private void MoveShip(object sender, EventArgs e)
        {
            if (speedX == 0.0f && speedY == 0.0f)
            {
                // стоим, можно ничего не делать
                return;
            }
            else
            {
                #region *****  X  *****

                oldPosX = posX;
                posX = posX + speedX;
                oldSpeedX = speedX;
                // торможение к нулю
                float speedDelta = speedX / 15f;
                speedX -= speedDelta;
                // если осталась достаточно низкая скорость, то остановка
                if (Math.Abs(speedDelta) < 0.1f)
                {
                    speedX = 0.0f;
                }

                #endregion

                #region *****  Y  *****

                oldPosY = posY;
                posY = posY + speedY;
                oldSpeedY = speedY;
                // торможение к нулю
                float speedDeltaY = speedY / 15f;
                speedY -= speedDeltaY;
                // если осталась достаточно низкая скорость, то остановка
                if (Math.Abs(speedDeltaY) < 0.1f)
                {
                    speedY = 0.0f;
                }

                #endregion

                // уведомить игру о перемещении
                _controller.StartEvent(@"WTPlayerShipPosChanged", this, ModelObjectEventArgs.Create(this));

                // dx and dy equal the velocities applied this tick. Atan2 gives their direction in
                // radians from +X, and the distance is their length.
                double dx = (posX - oldPosX);
                double dy = (posY - oldPosY);
                double distance = Math.Sqrt(dx * dx + dy * dy);
                double angle = Math.Atan2(dy, dx);
                _controller.StartEvent(@"WTPlayerShipRelative", this, PolarPointEventArgs.Send((float)distance, (float)angle));
            }
        }

        /// <summary>
        /// Each direction is checked on its own, so opposite keys in one call both apply and cancel
        /// out. While a key is held, the 200 ms lockout limits it to about five impulses per
        /// second.
        /// </summary>
        private void Keyboard(object sender, InputEventArgs e)
        {
            // no parameters to process
            if (e == null)
            {
                return;
            }

            if ((!pauseYMinus && e.IsKeyPressed(Keys.W)) || (!pauseYMinus && e.IsKeyPressed(Keys.Up)))
            {
                // move up
                speedY -= speedShift;
                pauseYMinus = true;
                SetPause(out pauseYMinus, @"UnPauseYMinus");
            }

            if ((!pauseYPlus && e.IsKeyPressed(Keys.S)) || (!pauseYPlus && e.IsKeyPressed(Keys.Down)))
            {
                // move down
                speedY += speedShift;
                pauseYPlus = true;
                SetPause(out pauseYPlus, @"UnPauseYPlus");
            }

            if ((!pauseXMinus && e.IsKeyPressed(Keys.A)) || (!pauseXMinus && e.IsKeyPressed(Keys.Left)))
            {
                // move left
                speedX -= speedShift;
                pauseXMinus = true;
                SetPause(out pauseXMinus, @"UnPauseXMinus");
            }

            if ((!pauseXPlus && e.IsKeyPressed(Keys.D)) || (!pauseXPlus && e.IsKeyPressed(Keys.Right)))
            {
                // move right
                speedX += speedShift;
                pauseXPlus = true;
                SetPause(out pauseXPlus, @"UnPauseXPlus");
            }
        }

        /// <summary>
        /// The unPauseEvent string must match a name that SetEvents registers to the matching
        /// UnPause handler, or the direction stays locked.
        /// </summary>
        private void SetPause(out bool pauseDirection, string unPauseEvent)
        {
            // в одном из направлений постановка активного направления
            pauseDirection = true;
            // и активации нового направления по расписанию
            _controller.AddToStore(this, StoredEventEventArgs.StoredMilliseconds(200, unPauseEvent, this, EventArgs.Empty));
        }
    }
}

/*
 * Keeps the list of player and enemy rockets and drives it through controller events. SetEvents
 * creates the list, shares it through WTSynchronizeRockets, registers handlers and resets upgrade
 * values; ClearLinks removes them. On each WTBeginLoop tick, RocketsMove advances every rocket,
 * charges energy for enemy blasts near the centre, drops finished rockets and resolves
 * player–enemy hits. It then lets MakeHappyPlayer launch enemy rockets at the rate setLevel chose.
 * A WTRocketStart request spends energy and launches player rockets. Some are aimed automatically
 * at enemies inside a sector, and the rest are delayed through stored WTRocketAutoStart2 events.
 */
using Base;
using Base.Controller;
using Base.Controller.Events;
using Base.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using VisualizationDebug.WalkThrough.Blocks;

namespace VisualizationDebug.WalkThrough
{
    internal class WTRocketsModel : TModelObject
    {
        /// <summary>
        /// Number of WTBeginLoop ticks between enemy launches. It stays 0 until setLevel runs, and
        /// at 0 MakeHappyPlayer launches on every tick.
        /// </summary>
        private int freqRocketStart = 0;                // частота запуска
        /// <summary>
        /// chanceBig and chanceMega are percentages compared against rnd.Next(100) in
        /// MakeHappyPlayer. Both are set by setLevel.
        /// </summary>
        private int chanceBig = 0;                      // шанс запуска стрелы
        private int chanceMega = 0;                     // шанс запуска мегастрелы

        // -------------------------------------------------------

        private int pauseStart = 0;                     // текущая пауза
        private System.Random rnd = new Random();       // рандомный генератор верненых выстрелов

        private bool pausedPlayerRocketStart = false;   // задержка для запуска ракет
        /// <summary>
        /// Counts launch requests refused during the pause. The 200th request goes through even if
        /// WTUnPauseRocketStart has not yet cleared the flag.
        /// </summary>
        private int pausedPlayerRocketStartCounter = 0;

        // ----------------------------
        private int Level;
        // контроллер
        private TController _controller;

        // ракеты
        private List<WTRocketModel> _rockets;

        // улучшатели

        // количество запускаемых ракет
        private int countRockets;

        // количество авто наводок
        private int countRocketsAuto;

        // количество жизней у ракет
        private int PlayerRocketsHealth;

        // увеличение радиуса ракет
        private int RadiusAdd;

        // ракебта с авто наведением
        private bool guidance;

        // наведение сектором
        private double Sector;

        /// <summary>
        /// While true, RocketsMove, MakeHappyPlayer and RocketStart return at once. It is set by
        /// WTEditModeSet.
        /// </summary>
        private bool EditMode;

        override public void SetEvents(TController controller)
        {
            _controller = controller;

            // The list is created only here and is later emptied with Clear, never replaced. So
            // the object sent through WTSynchronizeRockets below stays the one this class adds to
            // and removes from.
            _rockets = new List<WTRocketModel>();

            EditMode = false;

            _controller.StartEvent("WTSynchronizeRockets", this, WTRocketsEventArgs.send(_rockets));

            _controller.AddEventHandler("Keyboard", keyboardEH);
            _controller.AddEventHandler("WTRocketStart", RocketStartEH);
            // WTBeginLoop drives all movement and enemy launches. WTPause and WTUnPause detach and
            // reattach this same handler.
            _controller.AddEventHandler("WTBeginLoop", RocketsMove);

            _controller.AddEventHandler("WTUnPauseRocketStart", UnPauseRocketStart);

            _controller.AddEventHandler("WTLevelFinishRestart", ResetRockets);

            _controller.AddEventHandler("WTUpgradeUpdate", UpgradeUpdateEH);

            _controller.AddEventHandler("WTPlayerShipRelative", RelativeMoveEH);

            _controller.AddEventHandler("WTPause", WTPaused);
            _controller.AddEventHandler("WTUnPause", WTUnPaused);

            _controller.AddEventHandler("WTEditModeSet", EditModeEH);
            _controller.AddEventHandler("WTRocketAutoStart2", RocketAutoStartEH);

            // Registers the launch sound under the key WTRocketStart. RocketStart plays it through
            // SoundStart, and ClearLinks unloads it.
            _controller.StartEvent("SoundLoad", this, SoundLinkEventArgs.Link("WTRocketStart", "Resources/rocketStart.wav"));

            InitUpgrades();
        }

        override public void ClearLinks()
        {
            // Undoes each handler registration made in SetEvents and unloads the launch sound.
            // _controller is cleared last because the removals still need it.
            _controller.StartEvent("SoundUnload", this, MessageEventArgs.Msg("WTRocketStart"));

            _controller.RemoveEventHandler("WTRocketAutoStart2", RocketAutoStartEH);
            _controller.RemoveEventHandler("Keyboard", keyboardEH);
            _controller.RemoveEventHandler("WTRocketStart", RocketStartEH);
            _controller.RemoveEventHandler("WTBeginLoop", RocketsMove);
            _controller.RemoveEventHandler("WTUnPauseRocketStart", UnPauseRocketStart);
            _controller.RemoveEventHandler("WTLevelFinishRestart", ResetRockets);

            _controller.RemoveEventHandler("WTUpgradeUpdate", UpgradeUpdateEH);

            _controller.RemoveEventHandler("WTPlayerShipRelative", RelativeMoveEH);

            _controller.RemoveEventHandler("WTPause", WTPaused);
            _controller.RemoveEventHandler("WTUnPause", WTUnPaused);

            _controller.RemoveEventHandler("WTEditModeSet", EditModeEH);

            _controller = null;
        }

        private void RocketAutoStartEH(object sender, EventArgs e)
        {
            // The wrappers convert the generic EventArgs with as, so an argument of another type
            // arrives as null. RocketAutoStart2 dereferences it, so WTRocketAutoStart2 must carry
            // a PolarPointEventArgs. The other wrappers follow the same pattern.
            RocketAutoStart2(sender, e as PolarPointEventArgs);
        }

        /// <summary>
        /// обработчик события режима редактирования
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditModeEH(object sender, EventArgs e)
        {
            // A value of 1 turns edit mode on and any other integer turns it off. Args of another
            // type leave the mode as it was.
            IntegerEventArgs sea = e as IntegerEventArgs;
            if (sea != null)
            {
                EditMode = (sea.i == 1);
            }

            // Entering edit mode empties the rocket list. The list is cleared again on any further
            // event of this kind while the mode stays on.
            if (EditMode)
            {
                // ракеты врагов - взорвать
                _rockets.Clear();
            }
        }

        private void WTUnPaused(object sender, EventArgs e)
        {
            _controller.AddEventHandler("WTBeginLoop", RocketsMove);
        }

        private void WTPaused(object sender, EventArgs e)
        {
            // Detaching the tick handler stops movement, collisions and enemy launches together,
            // because MakeHappyPlayer runs only from RocketsMove.
            _controller.RemoveEventHandler("WTBeginLoop", RocketsMove);
        }

        /// <summary>
        /// обработчик события перемещения корабля
        /// </summary>
        /// <param name="o"></param>
        /// <param name="args"></param>
        private void RelativeMoveEH(Object o, EventArgs args)
        {
            RelativeMove(o, args as PolarPointEventArgs);
        }

        /// <summary>
        /// обработчик события покупок
        /// </summary>
        /// <param name="o"></param>
        /// <param name="args"></param>
        private void UpgradeUpdateEH(Object o, EventArgs args)
        {
            UpgradeUpdate(o, args as WTUpgradesEventArgs);
        }

        /// <summary>
        /// обработчик события старта ракет
        /// </summary>
        /// <param name="o"></param>
        /// <param name="args"></param>
        private void RocketStartEH(Object o, EventArgs args)
        {
            RocketStart(o, args as PolarPointEventArgs);
        }

        /// <summary>
        /// Нажатия клавиш клавиатуры от НексусМенеджера
        /// </summary>
        /// <param name="o"></param>
        /// <param name="args"></param>
        private void keyboardEH(Object o, EventArgs args)
        {
            Keyboard(o, args as InputEventArgs);
        }

        /// <summary>
        /// перемещения корабля
        /// </summary>
        /// <param name="ppea"></param>
        private void RelativeMove(object sender, PolarPointEventArgs ppea)
        {
            // Applies the ship's relative move, given as an angle and a radius, to every rocket,
            // player and enemy alike.
            foreach (WTRocketModel r in _rockets)
            {
                r.MoveRelative(ppea.Angle, ppea.Radius);
            }
        }

        /// <summary>
        /// улучшение
        /// </summary>
        /// <param name="uea"></param>
        private void UpgradeUpdate(object sender, WTUpgradesEventArgs uea)
        {
            // Each set upgrade adds to values that only InitUpgrades resets, so the same upgrade
            // arriving twice counts twice. For example, Warheads1 then Warheads2 gives
            // countRocketsAuto 3 and RadiusAdd 6.
            if (uea.Upgrade.UpgradeType == EnumUpgrades.Warheads1 && uea.Upgrade.IsSetted)
            {
                countRocketsAuto++;
                RadiusAdd += 2;
            }

            if (uea.Upgrade.UpgradeType == EnumUpgrades.Warheads2 && uea.Upgrade.IsSetted)
            {
                countRocketsAuto += 2;
                RadiusAdd += 4;
            }

            if (uea.Upgrade.UpgradeType == EnumUpgrades.Guidance && uea.Upgrade.IsSetted)
                guidance = true;

            // Sector is overwritten rather than added to, so the upgrade handled last decides it:
            // Guidance gives PI/4, Cyber1 PI/2 and Cyber2 PI. A Guidance event after Cyber2 sets
            // it back to PI/4.
            if (uea.Upgrade.UpgradeType == EnumUpgrades.Guidance && uea.Upgrade.IsSetted)
                Sector = Math.PI / 4.0;
            if (uea.Upgrade.UpgradeType == EnumUpgrades.Cyber1 && uea.Upgrade.IsSetted)
                Sector = Math.PI / 2.0;
            if (uea.Upgrade.UpgradeType == EnumUpgrades.Cyber2 && uea.Upgrade.IsSetted)
                Sector = Math.PI;

            // запуск более 1 ракеты
            if (uea.Upgrade.UpgradeType == EnumUpgrades.Cargo && uea.Upgrade.IsSetted)
            {
                countRockets++;
            }

            // запуск более 1 ракеты
            if (uea.Upgrade.UpgradeType == EnumUpgrades.Logistics && uea.Upgrade.IsSetted)
            {
                // Starting from 1, Cargo and Logistics together give countRockets 4, the largest
                // case of the launch switch in RocketStart.
                countRockets += 2;
            }

            // жизней ракет
            if (uea.Upgrade.UpgradeType == EnumUpgrades.Spring && uea.Upgrade.IsSetted)
            {
                // Each Spring adds 150 to the base of 150. The value is read when a player rocket
                // is created, delayed ones included.
                PlayerRocketsHealth += 150;
            }

        }

        private void InitUpgrades()
        {
            // Base values: one rocket per launch, no auto-aimed rockets, 150 health per player
            // rocket, no guidance and a zero sector.
            countRockets = 1;
            countRocketsAuto = 0;
            PlayerRocketsHealth = 150;
            guidance = false;
            RadiusAdd = 0;
            Sector = 0;
        }

        private void ResetRockets(object sender, System.EventArgs e)
        {
            // удалить все ракеты на поле
            _rockets.Clear();
        }

        private void UnPauseRocketStart(object sender, System.EventArgs e)
        {
            pausedPlayerRocketStart = false;
        }

        /// <summary>
        /// полет ракет
        /// </summary>
        /// <remarks>
        /// по порядку списка и отдельно
        /// проверка наличия ракет у игрока и врага
        /// если нет ракет от врага врагу запускать, если они есть запуск по графику
        /// </remarks>
        private void RocketsMove(object sender, System.EventArgs e)
        {
            // Returning here also skips the MakeHappyPlayer call at the end, so no enemy rockets
            // appear while editing.
            if (EditMode) return;

            bool hasGarbage = false;

            foreach (WTRocketModel rm in _rockets)
            {
                // The state before Move is kept so that the near-blast damage below fires only on
                // the tick a rocket switches into Explode. It does not fire on later ticks while
                // the rocket stays exploded.
                WTRocketStates stateBefore = rm.RocketState;
                rm.Move();

                // garbage
                if (rm.RocketState == WTRocketStates.Garbage)
                {
                    hasGarbage = true;
                }

                // взрыв рядом
                if (!rm.isPlayerRocket)
                {
                    if (stateBefore != rm.RocketState)
                    {
                        if (rm.RocketState == WTRocketStates.Explode)
                        {
                            // Only blasts inside radius 30 cost energy. energyDown works out to
                            // (int)(30 - radius) / 3, so radius 10 gives 6, radius 25 gives 1 and
                            // any radius above 27 gives 0. A 100-health rocket at radius 10 sends
                            // Damage(-100 * 6 / 10) = Damage(-60).
                            if (rm.PolarRadius < 30f)
                            {
                                // минус энергия
                                int energyDown = (int)(20f - (rm.PolarRadius - 10f)) / 3;
                                _controller.StartEvent("WTPlayerEnergyChange", this, WTPlayerEnergyEventArgs.Damage(-rm.Health * energyDown / 10));
                                // звук взрыва
                                _controller.StartEvent("WTParticleStartAngle", this, PolarPointEventArgs.Send(rm.PolarRadius, rm.PolarAngleRad));
                                _controller.StartEvent("WTEnemyRocketBoom", this, EventArgs.Empty);
                            }
                        }
                    }
                }
            }

            // если есть garbage
            if (hasGarbage)
            {
                // Garbage rockets are gathered first and removed in a second pass. Removing from
                // _rockets inside the foreach above would make the enumerator throw.
                List<WTRocketModel> gs = new List<WTRocketModel>();
                foreach (WTRocketModel rm in _rockets)
                {
                    if (rm.RocketState == WTRocketStates.Garbage)
                        gs.Add(rm);
                }
                foreach (WTRocketModel g in gs)
                {
                    _rockets.Remove(g);
                }
            }

            // столкновения ракет
            List<PolarPointEventArgs> splinterPoints = new List<PolarPointEventArgs>();
            // Each player rocket is tested against every enemy rocket that is not already
            // exploding. One player rocket can hit several enemies in a tick, and each hit adds a
            // particle effect.
            foreach (WTRocketModel rocket in _rockets)
            {
                if (rocket.isPlayerRocket)
                {
                    bool isCollision = false;
                    foreach (WTRocketModel other in _rockets)
                    {
                        if (other.isPlayerRocket)
                        {
                        }
                        else
                        {
                            if (other.RocketState == WTRocketStates.Explode)
                            {
                                continue;
                            }
                            float radius = other.PolarRadius;
                            float angle = other.PolarAngleRad;
                            if (other.Intersect(rocket))
                            {
                                isCollision = true;
                                _controller.StartEvent("WTParticleStartAngle", this, PolarPointEventArgs.Send(radius, angle));

                                // из улучшения количества здоровья ракеты не создавать ракеты
                                if (other.Health >= 150)
                                {
                                    // Only enemies with at least 150 health split: ordinary and
                                    // splinter rockets have 100, big ones 250 and mega ones 1500.
                                    // rnd.Next(15) returns 0 to 14, so a hit splits with a chance
                                    // of 1 in 15.
                                    if (rnd.Next(15) == 1)
                                    {
                                        // The splinter starts at the enemy's radius, with its
                                        // angle shifted by a whole number of degrees from -5 to
                                        // +5.
                                        int an = rnd.Next(11) - 5;
                                        float a = other.PolarAngleRad + (float)(an * Math.PI / 180.0);
                                        splinterPoints.Add(PolarPointEventArgs.Send(other.PolarRadius, a));
                                    }
                                }
                            }
                        }
                    }

                    // удаление ракет при столкновении
                    if (isCollision)
                    {
                        // The player rocket passes half its health to HealthExplode and is
                        // exploded once, however many enemies it hit this tick.
                        rocket.HealthExplode(rocket.Health / 2);
                        rocket.ExplodeRocket();
                        _controller.StartEvent("WTParticleStartAngle", this, PolarPointEventArgs.Send(rocket.PolarRadius, rocket.PolarAngleRad));
                    }
                }
            }

            // Splinters are launched only after the loops, because adding to _rockets while
            // enumerating it would throw. They are enemy rockets with 100 health and the small
            // flag set.
            foreach (PolarPointEventArgs ppe in splinterPoints)
            {
                RocketStarts(ppe.Radius, ppe.Angle, false, 100, true);
            }

            // Enemy launches are counted in ticks of this handler, so pausing or edit mode also
            // holds back the enemy schedule.
            MakeHappyPlayer();
        }

        private void MakeHappyPlayer()
        {
            if (EditMode) return;

            // частота запуска врагом
            pauseStart++;
            // With freqRocketStart 135, the counter runs from 1 to 135 and the 135th tick
            // launches. The counter then restarts from 0.
            if (pauseStart < freqRocketStart) return;
            pauseStart = 0;

            double alpha = rnd.Next(360);
            alpha = alpha * Math.PI / 180.0;
            int health = 100;

            // случайно большая и мегабольшая ракета
            int roll;
            if (chanceBig > 0)
            {
                roll = rnd.Next(100);
                if (roll < chanceBig)
                {
                    // увеличенная ракета
                    health = 250;
                }
            }
            // The mega roll is separate and comes second, so it overrides a big result. With
            // chanceBig 40 and chanceMega 7, about 7 percent of launches get 1500 health and about
            // 37 percent get 250.
            if (chanceMega > 0)
            {
                roll = rnd.Next(100);
                if (roll < chanceMega)
                {
                    // увеличенная ракета
                    health = 1500;
                }
            }

            // получить макисмальное расстояние до астероида
            IntegerEventArgs dMax = IntegerEventArgs.Send(0);
            // The same args object is read back after the event. The launch radius is therefore
            // whatever a handler left in i, or 0 if none changed it.
            _controller.StartEvent("WTRocketGetMaxRadius", this, dMax);

            RocketStarts(dMax.i, (float)alpha, false, health, false);

            _controller.StartEvent("WTTextViewAdd", this, WTTextViewEventArgs.Send(Color.Firebrick, "Враги запустили ракету.", 500));
        }

        /// <summary>
        /// запуск ракет
        /// </summary>
        /// <param name="PolarRadius"></param>
        /// <param name="PolarAngle"></param>
        private void RocketStart(object sender, PolarPointEventArgs pointEventArgs)
        {
            if (EditMode) return;

            // After a successful launch, further requests are refused until WTUnPauseRocketStart
            // clears the flag 250 ms later or until 200 requests have been refused.
            if (pausedPlayerRocketStart)
            {
                pausedPlayerRocketStartCounter++;
                if (pausedPlayerRocketStartCounter < 200)
                    return;
            }


            // расход энергии
            int energy = -20;
            // The cost is 20 energy for one rocket, 25 for two and 30 for three or more, passed as
            // a negative amount.
            if (countRockets > 1) energy -= 5;
            if (countRockets > 2) energy -= 5;
            WTPlayerEnergyEventArgs playerEnergyEventArgs = WTPlayerEnergyEventArgs.Use(energy);
            _controller.StartEvent("WTPlayerEnergyChange", this, playerEnergyEventArgs);
            // Unless a WTPlayerEnergyChange handler called Done on these args, the request ends
            // here without setting the pause or launching anything.
            if (!playerEnergyEventArgs.IsDone) return;


            pausedPlayerRocketStart = true;
            pausedPlayerRocketStartCounter = 0;
            _controller.AddToStore(this, StoredEventEventArgs.StoredMilliseconds(250, "WTUnPauseRocketStart", this, EventArgs.Empty));

            // Guide flags from earlier launches are cleared so RocketAutoStart may pick any enemy
            // again. Within this launch each pick sets the flag, so successive auto rockets aim at
            // different enemies.
            foreach (WTRocketModel r in _rockets)
                r.Guide(false);

            // количество запускаемых ракет
            int count = countRockets;
            int autoCount = countRocketsAuto;

            if (guidance && autoCount > 0)
            {
                // At least one rocket is kept for the clicked point. With countRockets 2 and
                // countRocketsAuto 3, autoCount becomes 1; with a single rocket it becomes 0 and
                // nothing is auto-aimed.
                if (count <= autoCount)
                    autoCount = count - 1;

                if (autoCount > 0)
                {
                    for (int an = 0; an < autoCount; an++)
                    {
                        // Only a found target reduces count, so count stays at least 1 and selects
                        // the switch case for the remaining rockets. An auto rocket without a
                        // target is added to the manual spread instead.
                        if (RocketAutoStart(an + 1, pointEventArgs))
                            count--;
                    }
                }
            }

            // вывести сообщение
            if (countRockets == 1)
                _controller.StartEvent("WTTextViewAdd", this, WTTextViewEventArgs.Send(Color.Teal, "На перехват отправлена ", 300));
            else
                _controller.StartEvent("WTTextViewAdd", this, WTTextViewEventArgs.Send(Color.Teal, "На перехват отправлены ", 300));
            // The message reports countRockets, the total including auto-aimed rockets, not the
            // number the switch launches.
            _controller.StartEvent("WTTextViewAddTo", this, WTTextViewEventArgs.SendTo(Color.LightBlue, "  " + countRockets));
            if (countRockets == 1)
                _controller.StartEvent("WTTextViewAddTo", this, WTTextViewEventArgs.SendTo(Color.Teal, "ракета"));
            else
                _controller.StartEvent("WTTextViewAddTo", this, WTTextViewEventArgs.SendTo(Color.Teal, "ракет"));

            // запуск ракет
            switch (count)
            {
                // A single remaining rocket starts at once at the clicked point. Two to four are
                // scheduled as WTRocketAutoStart2 events with delays and symmetric angle offsets,
                // so they appear one by one.
                case 1:
                    RocketStarts(pointEventArgs.Radius, pointEventArgs.Angle, true, PlayerRocketsHealth);
                    break;
                case 2:
                    // Offsets are in radians: 0.05235988 is 3 degrees, 0.10471976 is 6 and
                    // 0.15707964 is 9. Here the two rockets fire at 100 and 150 ms, one 3 degrees
                    // to each side.
                    _controller.AddToStore(this, StoredEventEventArgs.StoredMilliseconds(150, "WTRocketAutoStart2", this, PolarPointEventArgs.Send(pointEventArgs.Radius, pointEventArgs.Angle - 0.05235988f)));
                    _controller.AddToStore(this, StoredEventEventArgs.StoredMilliseconds(100, "WTRocketAutoStart2", this, PolarPointEventArgs.Send(pointEventArgs.Radius, pointEventArgs.Angle + 0.05235988f)));
                    break;
                case 3:
                    // Three rockets: the side ones at 6 degrees fire at 60 and 130 ms, and the
                    // centre one last at 200 ms.
                    _controller.AddToStore(this, StoredEventEventArgs.StoredMilliseconds(200, "WTRocketAutoStart2", this, PolarPointEventArgs.Send(pointEventArgs.Radius, pointEventArgs.Angle)));
                    _controller.AddToStore(this, StoredEventEventArgs.StoredMilliseconds(130, "WTRocketAutoStart2", this, PolarPointEventArgs.Send(pointEventArgs.Radius, pointEventArgs.Angle - 0.10471976f)));
                    _controller.AddToStore(this, StoredEventEventArgs.StoredMilliseconds(60, "WTRocketAutoStart2", this, PolarPointEventArgs.Send(pointEventArgs.Radius, pointEventArgs.Angle + 0.10471976f)));
                    break;
                case 4:
                    _controller.AddToStore(this, StoredEventEventArgs.StoredMilliseconds(200, "WTRocketAutoStart2", this, PolarPointEventArgs.Send(pointEventArgs.Radius, pointEventArgs.Angle - 0.05235988f)));
                    _controller.AddToStore(this, StoredEventEventArgs.StoredMilliseconds(150, "WTRocketAutoStart2", this, PolarPointEventArgs.Send(pointEventArgs.Radius, pointEventArgs.Angle + 0.05235988f)));
                    _controller.AddToStore(this, StoredEventEventArgs.StoredMilliseconds(100, "WTRocketAutoStart2", this, PolarPointEventArgs.Send(pointEventArgs.Radius, pointEventArgs.Angle - 0.15707964f)));
                    _controller.AddToStore(this, StoredEventEventArgs.StoredMilliseconds(60, "WTRocketAutoStart2", this, PolarPointEventArgs.Send(pointEventArgs.Radius, pointEventArgs.Angle + 0.15707964f)));
                    break;
            }

            // звук запуска
            _controller.StartEvent("SoundStart", this, MessageEventArgs.Msg("WTRocketStart"));
        }

        private void RocketAutoStart2(object sender, PolarPointEventArgs polar)
        {
            // Launches one player rocket at the given point. It uses the health current when the
            // stored event fires, so a Spring upgrade bought in between already applies.
            RocketStarts(polar.Radius, polar.Angle, true, PlayerRocketsHealth);
        }

        /// <summary>
        /// запуск ракет c автоматическим наведением
        /// </summary>
        /// <param name="PolarRadius"></param>
        /// <param name="PolarAngle"></param>
        private bool RocketAutoStart(int i, PolarPointEventArgs ppea)
        {
            bool result = false;

            // запрос ближайшего астероида в секторе
            double alpha = Sector / 2;


            // alpha is half the sector. The code treats angles as lying in -PI to PI, so a sector
            // crossing that seam is split into two ranges, angle2 to angle1 and angle11 to
            // angle22. Otherwise the second range is 0 to 0.
            double angle1 = 0, angle2 = 0, angle11 = 0, angle22 = 0;
            // ++++++
            if (ppea.Angle < (alpha - Math.PI))
            {
                angle2 = -Math.PI;
                angle1 = ppea.Angle + alpha;

                angle22 = Math.PI;
                angle11 = ppea.Angle - alpha + Math.PI * 2.0;
            }
            // ------
            else if (ppea.Angle > (Math.PI - alpha))
            {
                // For example, Sector PI/2 gives alpha 0.785. An aim of 3.0 exceeds PI - alpha =
                // 2.356, giving the ranges -PI to -2.498 and 2.215 to PI.
                angle2 = -Math.PI;
                angle1 = ppea.Angle + alpha - Math.PI * 2.0;

                angle22 = Math.PI;
                angle11 = ppea.Angle - alpha;
            }
            else
            {
                angle1 = ppea.Angle + alpha;
                angle2 = ppea.Angle - alpha;
                angle22 = 0;
                angle11 = 0;
            }
            // The sector bounds are published before the swap below, in the order computed. The
            // second event carries angle22 first.
            _controller.StartEvent("WTRocketSetAutoAngles1", this, PolarPointEventArgs.Send((float)angle1, (float)angle2));
            _controller.StartEvent("WTRocketSetAutoAngles2", this, PolarPointEventArgs.Send((float)angle22, (float)angle11));

            double swap;
            // The swaps make angle1 and angle22 the upper bounds for the range tests that follow.
            if (angle1 < angle2)
            {
                swap = angle1;
                angle1 = angle2;
                angle2 = swap;
            }
            if (angle22 < angle11)
            {
                swap = angle22;
                angle22 = angle11;
                angle11 = swap;
            }

            // ракеты врагов в секторе
            List<WTRocketModel> inSector = new List<WTRocketModel>();
            foreach (WTRocketModel r in _rockets)
            {
                // Player rockets in the sector are collected too, and WTRocketRCount reports that
                // full count. They are skipped only when the nearest target is chosen.
                if (angle2 <= r.PolarAngleRad && r.PolarAngleRad <= angle1)
                {
                    inSector.Add(r);
                }
                else if (angle11 <= r.PolarAngleRad && r.PolarAngleRad <= angle22)
                {
                    inSector.Add(r);
                }
                else
                {

                }
            }

            _controller.StartEvent("WTRocketRCount", this, IntegerEventArgs.Send(inSector.Count));

            // ракета найдена
            if (inSector.Count > 0)
            {
                WTRocketModel nearest = null;

                // самую близкую
                foreach (WTRocketModel r in inSector)
                {
                    // Rockets already picked in this launch are skipped. With three auto rockets
                    // and two enemies in the sector, the third call finds none and returns false.
                    if (r.Guided)
                    {
                        continue;
                    }

                    if (r.isPlayerRocket)
                    {
                        continue;
                    }

                    if (nearest == null)
                    {
                        nearest = r;
                    }
                    else if (r.PolarRadius < nearest.PolarRadius)
                    {
                        nearest = r;
                    }
                }

                if (nearest != null)
                {
                    // The auto rocket is scheduled 30 + 30 * i ms ahead, toward the target's
                    // position at request time. The first fires at 60 ms and the second at 90.
                    _controller.AddToStore(this, StoredEventEventArgs.StoredMilliseconds(30 + i * 30, "WTRocketAutoStart2", this, PolarPointEventArgs.Send(nearest.PolarRadius, nearest.PolarAngleRad)));

                    nearest.Guide(true);
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// запуск ракет
        /// </summary>
        private void RocketStarts(float radius, float alpha, bool PlayerRocket, int health, bool small = false)
        {
            // small is true only for splinters from RocketsMove; enemy and player launches leave
            // it false.
            WTRocketModel r = new WTRocketModel(radius, alpha, PlayerRocket, health);
            if (small)
            {
                r.SmallCorrections();
            }
            _rockets.Add(r);
        }

        /// <summary>
        /// конкретная установка параметров
        /// </summary>
        /// <param name="lnum"></param>
        public void setLevel(int lnum)
        {
            Level = lnum;

            freqRocketStart = 100;
            chanceBig = 0;
            chanceMega = 0;

            // The tables have 20 entries, so Level must be 0 to 19. Any other value throws
            // IndexOutOfRangeException.
            int[] freqBonus = new int[] { 5, 10, 10, 20, 20, 30, 30, 30, 40, 40, 45, 45, 45, 30, 10, 40, 40, 40, 40, 20 };
            int[] bigChances = new int[] { 0, 0, 10, 10, 10, 20, 20, 20, 20, 40, 40, 40, 40, 20, 10, 50, 50, 50, 50, 50 };
            int[] megaChances = new int[] { 0, 0, 0, 0, 0, 1, 1, 2, 3, 3, 7, 7, 7, 10, 30, 10, 20, 20, 30, 50 };
            // Ticks between enemy launches are 140 minus the bonus. Level 0 gives 135; level 12
            // gives 95, with a 40 percent big chance and a 7 percent mega chance.
            freqRocketStart = 100 - freqBonus[Level] + 40;
            chanceBig = bigChances[Level];
            chanceMega = megaChances[Level];
        }

        /// <summary>
        /// нажатие кнопок на клавиатуре
        /// </summary>
        /// <param name="inp"></param>
        private void Keyboard(object sender, InputEventArgs inp)
        {
        }
    }
}

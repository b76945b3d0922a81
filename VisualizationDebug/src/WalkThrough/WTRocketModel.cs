/*
 * Models a rocket in polar coordinates around a centre. Player rockets start at radius 20 and move
 * outwards by 3 on each Move up to PolarRadiusMax. Enemy rockets start at the given radius, shrink
 * their RocketRadius from 80 during a Prepare phase, and then move inwards. Move carries each
 * rocket from Fly to Explode to Garbage. Intersect tests a flying rocket against a player rocket
 * and subtracts the player's health, and ExplodeRocket sets PolarRadiusMax to the current radius
 * so the next Move enters the explode branch. uNum numbers rockets from a shared static counter.
 */
using System;
using Base;
using Base.Controller;
using Base.Controller.Events;
using Base.Model;
using VisualizationDebug.WalkThrough.Blocks;

namespace VisualizationDebug.WalkThrough
{
	/// <summary>
	/// Модель ракеты
	/// </summary>
	class WTRocketModel : TModelObject
    {
        public float PolarRadiusMax;

        /// <summary>
        /// уникальный номер
        /// </summary>
        static int uNumBase = 0;
        int _uNum;
        public int uNum
        {
            get { return _uNum; }
            private set { _uNum = value; }
        }

        /// <summary>
        /// An unset number takes the next counter value. A number that is already set raises the
        /// counter to at least that value, so numbers handed out later stay above it.
        /// </summary>
        public void InitUNum()
        {
            if (uNum == 0)
            {
                uNumBase++;
                uNum = uNumBase;
            }else
            {
                if (uNumBase < uNum)
                {
                    uNumBase = uNum;
                }
            }
        }


        ///текущий полярный радиус
        float _polarRadius;
        public float PolarRadius
        {
            get { return _polarRadius; }
            protected set { _polarRadius = value; }
        }



        ///текущий полярный угол
        float _polarAngleRad;
        public float PolarAngleRad
        {
            get { return _polarAngleRad; }
            protected set { _polarAngleRad = value; }
        }



        float _rocketRadius;
        public float RocketRadius
        {
            get { return _rocketRadius; }
            protected set { _rocketRadius = value; }
        }

        bool _isPlayerRocket;
        public bool isPlayerRocket
        {
            get { return _isPlayerRocket; }
            protected set { _isPlayerRocket = value; }
        }

        bool _guided;
        public bool Guided
        {
            get { return _guided; }
            protected set { _guided = value; }
        }

        WTRocketStates _rocketState;
        public WTRocketStates RocketState
        {
            get { return _rocketState; }
            protected set { _rocketState = value; }
        }

        int _health;
        public int Health
        {
            get { return _health; }
            protected set { _health = value; }
        }


        int _startPause;
        public int startPause
        {
            get { return _startPause; }
            protected set { _startPause = value; }
        }

        bool _targeted;
        public bool targeted
        {
            get { return _targeted; }
            protected set { _targeted = value; }
        }


        public WTRocketModel(float radius, float angle, bool playerRocket, int health)
        {
            PolarAngleRad = angle;
            isPlayerRocket = playerRocket;
            Health = health;
            targeted = false;
            if (isPlayerRocket)
            {
                // Player rockets start near the centre and use the radius argument as their flight
                // limit, with a floor of 90.
                PolarRadius = 20;
                PolarRadiusMax = radius;
                RocketState = WTRocketStates.Fly;
                startPause = 0;
                RocketRadius = 10;
                if (PolarRadiusMax < 90)
                {
                    PolarRadiusMax = 90;
                }
            }
            else
            {
                PolarRadius = radius;
                // Enemy rockets explode once their polar radius drops below 10.
                PolarRadiusMax = 10;
                RocketState = WTRocketStates.Prepare;
                startPause = 40;
                RocketRadius = 80;
            }
            LimitAngle();

        }

        /// <summary>
        /// Skips the Prepare phase: the rocket flies at once at size 10.
        /// </summary>
        public void SmallCorrections()
        {
            RocketState = WTRocketStates.Fly;
            RocketRadius = 10;
            startPause = 0;
        }

        /// <summary>
        /// Applies at most one correction on each side, e.g. 4.0 becomes 4.0 - 6.283 = -2.283.
        /// </summary>
        void LimitAngle()
        {
            if (PolarAngleRad < (-Math.PI))
            {
                PolarAngleRad += (float)(2.0 * Math.PI);
            }
            if (PolarAngleRad > Math.PI)
            {
                PolarAngleRad -= (float)(2.0 * Math.PI);
            }
        }

        public override void SetEvents(TController controller)
        {
            
        }

        public void MoveRelative(float angle, float radius)
        {
        }

        /// <summary>
        /// Двигать ракету
        /// </summary>
        public void Move()
        {
            if (isPlayerRocket) MovePlayerRocket();
            else MoveEnemyRocket();
        }

        void MoveEnemyRocket()
        {
            if (RocketState == WTRocketStates.Prepare)
            {
                // Starting from 80, the size falls by 2 per Move and is 10 after 35 moves; the
                // rocket then flies at size PolarRadiusMax. Until then it returns without moving.
                RocketRadius -= 2;
                if (RocketRadius < 11)
                {
                    RocketRadius = PolarRadiusMax;
                    RocketState = WTRocketStates.Fly;
                }
                else return;
            }

            float speedUP = 0;
            if (Health > 100)
            {
                // Health above 100 speeds the rocket up: health 400 gives 0.3, so it moves 0.4 per
                // step; from health 700 the bonus is capped at 0.6, giving 0.1 per step.
                speedUP = ((float) Health - 100) / 1000;
                if (speedUP > 0.6f) speedUP = 0.6f;
            }
            PolarRadius -= 0.7f - speedUP;
            if (PolarRadius < PolarRadiusMax)
            {
                // The explosion grows by 1 per Move; from size 10 it passes 25 after 16 moves and
                // becomes Garbage. A rocket with no health left becomes Garbage at once.
                RocketRadius += 1;
                RocketState = WTRocketStates.Explode;
                if (RocketRadius > 25)
                {
                    RocketState = WTRocketStates.Garbage;
                }
                if (Health < 1)
                {
                    RocketState = WTRocketStates.Garbage;
                }
            }  

        }

        void MovePlayerRocket()
        {
            // Past the limit, the radius step is undone so the rocket stays in place while the
            // explosion grows by 1.5 per Move; from size 10 it passes 40 after 21 moves.
            PolarRadius += 3;
            if (PolarRadius > PolarRadiusMax)
            {
                RocketState = WTRocketStates.Explode;
                RocketRadius += 1.5f;
                PolarRadius -= 3;
                if (RocketRadius > 40)
                {
                    RocketState = WTRocketStates.Garbage;
                }
            }
        }

        /// <summary>
        /// Ракета взорвалась. переключить состояния.
        /// </summary>
        public void ExplodeRocket()
        {
            PolarRadiusMax = PolarRadius;
        }




        /// <summary>
        /// проверка на столкновение с ракетой
        /// </summary>
        public bool Intersect(WTRocketModel playerRocket)
        {
            bool intersect = false;
            // Only flying rockets can be hit; rockets that are preparing or exploding are ignored.
            if (RocketState == WTRocketStates.Fly)
            {
                float otherRadius = playerRocket.PolarRadius;
                float otherAngle = playerRocket.PolarAngleRad;
                float otherSize = playerRocket.RocketRadius;
                // Law of cosines for two polar points: both at radius 100 give 0 at equal angles
                // and 200 at opposite angles.
                double distance =
                    Math.Sqrt(otherRadius*otherRadius + PolarRadius*PolarRadius - 2*otherRadius*PolarRadius*Math.Cos(otherAngle - PolarAngleRad));
                // A hit needs a distance below the two sizes plus 10, e.g. under 30 for two
                // rockets of size 10.
                if (distance < (otherSize + RocketRadius + 10))
                {
                    intersect = true;
                    HealthExplode(playerRocket.Health);
                }
            }
            return intersect;
        }

        public void HealthExplode(int healthExplode)
        {
            // Health is clamped at 0, and reaching it starts the explosion through ExplodeRocket.
            Health -= healthExplode;
            if (Health < 1)
            {
                Health = 0;
                ExplodeRocket();
            }
        }

        public void TargetLock()
        {
            targeted = true;
        }

        public void Guide(bool guided)
        {
            Guided = guided;
        }
    }
}

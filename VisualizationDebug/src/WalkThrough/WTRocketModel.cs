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
        /// <summary>
        /// Backing field for uNum; zero means no number has been assigned yet.
        /// </summary>
        int q;
        public int uNum
        {
            get { return q; }
            private set { q = value; }
        }

        /// <summary>
        /// Gives a new rocket the next number; a rocket that already has one instead raises the
        /// static counter so later numbers never repeat it.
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
        float r;
        public float PolarRadius
        {
            get { return r; }
            protected set { r = value; }
        }



        ///текущий полярный угол
        float s;
        public float PolarAngleRad
        {
            get { return s; }
            protected set { s = value; }
        }



        float t;
        public float RocketRadius
        {
            get { return t; }
            protected set { t = value; }
        }

        bool u;
        public bool isPlayerRocket
        {
            get { return u; }
            protected set { u = value; }
        }

        bool v;
        public bool Guided
        {
            get { return v; }
            protected set { v = value; }
        }

        WTRocketStates w;
        public WTRocketStates RocketState
        {
            get { return w; }
            protected set { w = value; }
        }

        int z;
        public int Health
        {
            get { return z; }
            protected set { z = value; }
        }


        int aa;
        public int startPause
        {
            get { return aa; }
            protected set { aa = value; }
        }

        bool ab;
        public bool targeted
        {
            get { return ab; }
            protected set { ab = value; }
        }


        /// <summary>
        /// Player rockets start near the centre at radius 20 and fly outward up to at least 90;
        /// enemy rockets start at the given radius and fly inward to 10.
        /// </summary>
        public WTRocketModel(float radius, float angle, bool playerRocket, int health)
        {
            PolarAngleRad = angle;
            isPlayerRocket = playerRocket;
            Health = health;
            targeted = false;
            if (isPlayerRocket)
            {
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
                PolarRadiusMax = 10;
                RocketState = WTRocketStates.Prepare;
                startPause = 40;
                // For enemy rockets, RocketRadius starts at 80 and shrinks by 2 per Move during
                // Prepare, a warm-up of about 35 moves before flying.
                RocketRadius = 80;
            }
            // Folds the angle by one turn only, so inputs more than one turn outside -π..π stay
            // out of range.
            LimitAngle();

        }

        /// <summary>
        /// Turns the rocket into a small flying one at once, skipping the enemy Prepare stage.
        /// </summary>
        public void SmallCorrections()
        {
            RocketState = WTRocketStates.Fly;
            RocketRadius = 10;
            startPause = 0;
        }

        void LimitAngle()
        {
            if (PolarAngleRad < (-Math.PI))
            {
                PolarAngleRad += (float)(2.0 * (float)Math.PI);
            }
            if (PolarAngleRad > Math.PI)
            {
                PolarAngleRad -= (float)(2.0 * (float)Math.PI);
            }
        }

        public override void SetEvents(TController controller)
        {
            
        }

        public void MoveRelative(float x, float y)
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
                RocketRadius -= 2;
                if (RocketRadius < 11)
                {
                    // At the end of Prepare the size is set to PolarRadiusMax, which is 10 for
                    // enemy rockets.
                    RocketRadius = PolarRadiusMax;
                    RocketState = WTRocketStates.Fly;
                }
                else return;
            }

            // Health above 100 speeds the descent: each extra 1000 health adds 1 per move, capped
            // at 0.6, so speed ranges from 0.7 to 0.1 per move.
            float speedUP = 0;
            if (Health > 100)
            {
                speedUP = ((float) Health - 100) / 1000;
                if (speedUP > 0.6f) speedUP = 0.6f;
            }
            // The step is 0.7 minus the bonus, so stronger rockets move inward more slowly; e.g.
            // health 400 gives 0.7 - 0.3 = 0.4.
            PolarRadius -= 0.7f - speedUP;
            // Below the inner limit the rocket grows by 1 each move while exploding and becomes
            // garbage past 25 or once health is gone.
            if (PolarRadius < PolarRadiusMax)
            {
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
            // Moves out 3 per call; past the limit it is pulled back and grows 1.5 per call until
            // larger than 40, then becomes garbage.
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
            // Setting the limit to the current radius makes the next Move start the explosion
            // where the rocket is.
            PolarRadiusMax = PolarRadius;
        }




        /// <summary>
        /// проверка на столкновение с ракетой
        /// </summary>
        public bool Intersect(WTRocketModel playerRocket)
        {
            bool intersect = false;
            if (RocketState == WTRocketStates.Fly)
            {
                float x2 = playerRocket.PolarRadius;
                float z2 = playerRocket.PolarAngleRad;
                float rRadius2 = playerRocket.RocketRadius;
                double rrr =
                    Math.Sqrt(x2*x2 + PolarRadius*PolarRadius - 2*x2*PolarRadius*Math.Cos(z2 - PolarAngleRad));
                // A 10-unit margin is added to both radii, e.g. sizes 10 and 10 hit at a distance
                // under 30.
                if (rrr < (rRadius2 + RocketRadius + 10))
                {
                    intersect = true;
                    // The target loses health equal to the player rocket's health.
                    HealthExplode(playerRocket.Health);
                }
            }
            return intersect;
        }

        /// <summary>
        /// Health is clamped to zero on death and the explosion starts from the current radius.
        /// </summary>
        public void HealthExplode(int healthExplode)
        {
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

/*
 * Animates three falling petal sprites in 0 to 1 screen coordinates. Init places each petal at a
 * random spot with its own random rightward wind and downward speed, and keeps them in three lists
 * that share one index. Each Update call moves every petal by its speeds. Once a petal passes the
 * right or bottom edge, leftScreen respawns it above the top with fresh speeds. Init must run
 * before Update or Terminate.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MIRELIX
{
    class Petals
    {
        float minFallSpeed = 0.001f;
        float maxFallSpeed = 0.002f;
        float maxWindSpeed = 0.002f;

        int petalAmount = 3;

        Random rndGen = new Random();

        List<float> speedXList = new List<float>();
        List<float> speedYList = new List<float>();

        List<OverlayElement> petalList = new List<OverlayElement>();

        public Petals()
        {
        }

        public void Init()
        {
            for (int i = 0; i < petalAmount; i++)
            {
                float randomStartPosX = (float)rndGen.NextDouble();
                float randomStartPosY = (float)rndGen.NextDouble();
                float windSpeed = (float)rndGen.NextDouble() * maxWindSpeed;

                float speedDown = 0.0f;
                // This loop draws maxFallSpeed times a random fraction until the result reaches
                // minFallSpeed. For example, 0.3 gives 0.0006 and is redrawn, while 0.7 gives
                // 0.0014 and is kept.
                while (speedDown < minFallSpeed)
                    speedDown = maxFallSpeed * (float)rndGen.NextDouble();

                speedXList.Add(windSpeed);
                speedYList.Add(speedDown);

                petalList.Add( Tanarec.Instance.CreateOverlay("UI/Menus/Lotus petal", randomStartPosX, randomStartPosY, 0.1f, 0.1f, 8, SpriteBlendMode.AlphaBlend, false));

            }
        }

        public void Update()
        {
            for (int i = 0; i < petalAmount; i++)
            {
                float windSpeed = speedXList[i];
                petalList[i].X +=  windSpeed;
                petalList[i].Y += speedYList[i];
                // Only the right and bottom edges are checked because both speeds are never
                // negative.
                if(petalList[i].X > 1.0f || petalList[i].Y > 1.0f)
                    leftScreen(i);
            }
        }

        public void Terminate()
        {
            foreach (OverlayElement overlayElement in petalList)
            {
                Tanarec.Instance.DestroyOverlay(overlayElement);
            }
        }

        /// <summary>
        /// Reuses the same index slot in all three lists, so the petal count never changes.
        /// </summary>
        void leftScreen(int index)
        {
            float windSpeed = (float)rndGen.NextDouble() * maxWindSpeed;

            float speedDown = 0.0f;
            while (speedDown < minFallSpeed)
                speedDown = maxFallSpeed * (float)rndGen.NextDouble();

            speedXList[index] = windSpeed;
            speedYList[index] = speedDown;

            petalList[index].X = (float)rndGen.NextDouble();
            // Y lands between -0.4 and -0.2, so the respawned petal starts above the top edge and
            // drifts in.
            petalList[index].Y = -0.2f * (float)rndGen.NextDouble() - 0.2f;
        }
    }
}

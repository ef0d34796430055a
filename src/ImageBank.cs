/*
 * Loads every named texture once at startup into textureBank, keyed by a short name, so actors
 * look textures up instead of loading them. GenerateImages stores the ContentManager, fills the
 * dictionaries and then sets the generated flag; ProjectCrimsonNinja.LoadContent calls it once.
 * ReturnTex and LoadTexture both go through the stored ContentManager, so they need GenerateImages
 * to have run first.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace ProjectCrimsonNinja
{
    static class ImageBank
    {
        /// <summary>
        /// This is set only after both generate steps finish, so a load that throws leaves it
        /// false.
        /// </summary>
        private static bool generated = false;
        private static ContentManager contentManager;
        /// <summary>
        /// The keys come from the string names written in GenerateTextures.
        /// </summary>
        public static Dictionary<string, Texture2D> textureBank = new Dictionary<string, Texture2D>();
        public static Dictionary<string, Animation> animationBank = new Dictionary<string, Animation>();

        public static void GenerateImages(ContentManager manager)
        {
            // A second call throws before anything is added, which keeps each key added once.
            if (generated)
                throw new Exception("Textures alraedy generated.");

            // This is stored before loading because LoadTexture and ReturnTex read the field.
            contentManager = manager;

            GenerateTextures();
            GenerateAnimations();

            generated = true;
        }

        /// <summary>
        /// Dictionary.Add throws on a key already present, so each name here must be unique. A
        /// missing asset makes the content manager throw and stops the remaining loads.
        /// </summary>
        private static void GenerateTextures()
        {
            // The first six entries call Add directly and the rest go through LoadTexture; both
            // store the same Load result under the given name.
            textureBank.Add("FastDog_Texture", contentManager.Load<Texture2D>("assets/actor_enemies/actor_enemy_fastdog/enemy_fastdog_flat"));
            textureBank.Add("SpikeBall_Texture", contentManager.Load<Texture2D>("assets/actor_objects/actor_spikeball"));
            textureBank.Add("ArrowShooter_Texture", contentManager.Load<Texture2D>("assets/actor_enemies/actor_enemy_arrowshoot/enemy_arrowshooter_off"));
            textureBank.Add("Arrow_Texture", contentManager.Load<Texture2D>("assets/actor_enemies/actor_enemy_arrowshoot/enemy_arrow"));
            textureBank.Add("CrumblePlatform_Texture", contentManager.Load<Texture2D>("assets/actor_objects/actor_crumbleplatform"));
            textureBank.Add("CrumblePlatform_Crumbling_Texture", contentManager.Load<Texture2D>("assets/actor_objects/actor_crumbleplatform_crumbling"));
            LoadTexture("HatMummy_Texture", "assets/actor_enemies/actor_enemy_hatmummy/enemy_hatmummy_flat");
            LoadTexture("FallingSpike_Red_Texture", "assets/actor_enemies/actor_fallingspike/enemy_spike_red");
            LoadTexture("FallingSpike_White_Texture", "assets/actor_enemies/actor_fallingspike/enemy_spike_white");
            LoadTexture("DeathBall_Texture", "assets/actor_enemies/actor_deathball/actor_deathball_texture");
            LoadTexture("RedFlood_Texture", "assets/effects/redflood");
            LoadTexture("RedFlood2_Texture", "assets/effects/redflood2");
            LoadTexture("MovingPlatform_Up_Texture", "assets/actor_objects/actor_movingplatform_up");
            LoadTexture("MovingPlatform_Down_Texture", "assets/actor_objects/actor_movingplatform_down");
            LoadTexture("ConveyorBelt_Texture", "assets/actor_objects/actor_conveyorbelt");
            LoadTexture("Flamethrower_On_Texture", "assets/actor_objects/actor_flamethrower_on");
            LoadTexture("Flamethrower_Off_Texture", "assets/actor_objects/actor_flamethrower_off");
            LoadTexture("Magician_Texture", "assets/actor_enemies/actor_magician/enemy_magician_texture");
            LoadTexture("Spinner_Texture", "assets/actor_objects/actor_spinner");
            LoadTexture("Keybutton_Texture", "assets/actor_objects/actor_keybutton");
            LoadTexture("Keybutton_Stomped_Texture", "assets/actor_objects/actor_keybutton_stomped");
            LoadTexture("Keydoor_0_Texture", "assets/actor_objects/actor_keydoor_0");
            LoadTexture("Keydoor_1_Texture", "assets/actor_objects/actor_keydoor_1");
            LoadTexture("Keydoor_2_Texture", "assets/actor_objects/actor_keydoor_2");
            LoadTexture("Keydoor_3_Texture", "assets/actor_objects/actor_keydoor_3");
            LoadTexture("Warp_Texture", "assets/actor_objects/actor_warp");
            LoadTexture("Checkpoint_Off_Texture", "assets/actor_objects/actor_checkpoint_off");
            LoadTexture("Checkpoint_On_Texture", "assets/actor_objects/actor_checkpoint_on");
            LoadTexture("Coin_Frame0_Texture", "assets/actor_objects/actor_coin_frame0");
            LoadTexture("Coin_Frame1_Texture", "assets/actor_objects/actor_coin_frame1");
            LoadTexture("Coin_Frame2_Texture", "assets/actor_objects/actor_coin_frame2");
            LoadTexture("Coin_Frame3_Texture", "assets/actor_objects/actor_coin_frame3");


        }

        private static void GenerateAnimations()
        {
        }

        /// <summary>
        /// Loads by asset path without storing the result in textureBank. ContentManager caches by
        /// asset name, so repeated calls return the same texture instance.
        /// </summary>
        public static Texture2D ReturnTex(string assetLocation)
        {
            return contentManager.Load<Texture2D>(assetLocation);
        }

        /// <summary>
        /// Wraps ReturnTex and files the result under name.
        /// </summary>
        private static void LoadTexture(string name, string assetlocation)
        {
            textureBank.Add(name, ReturnTex(assetlocation));
        }

    }

}

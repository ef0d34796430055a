/*
 * Builds enemy actors from level object data, runs the moth boss fight, stores the player's
 * progress and works out achievement medals from that progress. Each enemy factory creates a
 * BaseEnemyActor, attaches its AI and any contact or reset handlers, and sets an image and often
 * an animation. It then hands the actor to a shared helper that adds blood and split effects built
 * from that image. The moth boss switches between a zig-zag idle flight and a spike-dropping run,
 * and its spikes come from the spike-ball factory. SaveHandler keeps one static saveData that
 * other code reaches through GameSaveData, and MedalHandler polls its conditions over that data on
 * every update, saving when a medal unlocks.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework; //Basic XNA framework
using Microsoft.Xna.Framework.Audio; //Used for audio
using Microsoft.Xna.Framework.Content; //Used to manage the content buildler
using Microsoft.Xna.Framework.GamerServices; //Used for xbox live functions, including trial mode
using Microsoft.Xna.Framework.Graphics; //Used for drawing and texture management
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using OgmoXNA;
using static ProjectCrimsonNinja.Tools; //My tools
using EasyStorage;
#endregion

namespace ProjectCrimsonNinja
{
    /// <summary>
    /// Static factories, one per enemy kind. None of them calls Instantiate on the actor it
    /// returns; AddSpike calls it on the result itself.
    /// </summary>
    internal static class EnemyGenerators
    {
        public static BaseEnemyActor EnemyActor_HatMummy(Level level, Vector2 position, OgmoObject objectData)
        {
            // The body is 45 by 84, the same size as the animation frames passed below. The last
            // constructor argument varies across these factories (2, 3 or 7).
            BaseEnemyActor enemyActor = new BaseEnemyActor(level, position, 45, 84, objectData, 2);
            enemyActor.AttackScript += enemyActor.EnemyAI_HatMummy;
            // The image has to be set before DefaultEffects runs, because the split effect is
            // built from enemyActor.image.
            enemyActor.image = ImageBank.textureBank["HatMummy_Texture"];
            enemyActor.animation = new Animation(level.ContentManager.Load<Texture2D>("assets/actor_enemies/actor_enemy_hatmummy/enemy_hatmummy_animation"), enemyActor.Body, true, true, 0.3f, 45, 84);
            DefaultEffects(enemyActor, level, "HatMummy");
            return enemyActor;
        }

        public static BaseEnemyActor EnemyActor_Magician(Level level, Vector2 position, OgmoObject objectData)
        {
            // The body is 40 by 48, while the animation frames are 48 by 48.
            BaseEnemyActor enemyActor = new BaseEnemyActor(level, position, 40, 48, objectData, 2);
            enemyActor.AttackScript += enemyActor.EnemyAI_Magician;
            enemyActor.image = ImageBank.textureBank["Magician_Texture"];
            enemyActor.animation = new Animation(level.ContentManager.Load<Texture2D>("assets/actor_enemies/actor_magician/enemy_magician_animation"), enemyActor.Body, true, true, 0.3f, 48, 48);
            DefaultEffects(enemyActor, level, "Magician");
            return enemyActor;
        }

        public static BaseEnemyActor EnemyActor_DeathBall(Level level, Vector2 position, OgmoObject objectData)
        {
            BaseEnemyActor enemyActor = new BaseEnemyActor(level, position, 40, 40, objectData, 2);
            enemyActor.image = ImageBank.textureBank["DeathBall_Texture"];
            // Unlike the other animated kinds, this sprite sheet comes from ImageBank.ReturnTex
            // rather than from the level's ContentManager.
            enemyActor.animation = new Animation(ImageBank.ReturnTex("assets/actor_enemies/actor_deathball/actor_deathball_animation"), enemyActor.Body, true, true, 0.5f, 48, 48);
            enemyActor.AttackScript += enemyActor.EnemyAI_DeathBall;
            DefaultEffects(enemyActor, level, "DeathBall");
            return enemyActor;
        }

        public static BaseEnemyActor EnemyActor_FastDog(Level level, Vector2 position, OgmoObject objectData)
        {
            // This is the widest body, 78 by 48, and it matches its animation frames; the final
            // constructor argument here is 7.
            BaseEnemyActor enemyActor = new BaseEnemyActor(level, position, 78, 48, objectData, 7);
            enemyActor.AttackScript += enemyActor.EnemyAI_FastDog;
            enemyActor.image = ImageBank.textureBank["FastDog_Texture"];
            enemyActor.animation = new Animation(level.ContentManager.Load<Texture2D>("assets/actor_enemies/actor_enemy_fastdog/enemy_fastdog_animation"), enemyActor.Body, true, true, 0.4f, 78, 48);
            DefaultEffects(enemyActor, level, "FastDog");
            return enemyActor;
        }

        public static BaseEnemyActor EnemyActor_SpikeBall(Level level, Vector2 position, OgmoObject objectData)
        {
            // No animation is assigned here, only the static image. ArrowShooter, Flamethrower and
            // FallingSpike work the same way.
            BaseEnemyActor enemyActor = new BaseEnemyActor(level, position, 48, 48, objectData, 3);
            enemyActor.AttackScript += enemyActor.EnemyAI_SpikeBall;
            enemyActor.image = ImageBank.textureBank["SpikeBall_Texture"];
            DefaultEffects(enemyActor, level, "SpikeBall");
            return enemyActor;
        }

        public static BaseEnemyActor EnemyActor_ArrowShooter(Level level, Vector2 position, OgmoObject objectData)
        {
            BaseEnemyActor enemyActor = new BaseEnemyActor(level, position, 48, 48, objectData, 3);
            enemyActor.AttackScript += enemyActor.EnemyAI_ArrowShooter;
            enemyActor.image = ImageBank.textureBank["ArrowShooter_Texture"];
            DefaultEffects(enemyActor, level, "ArrowShooter");
            return enemyActor;
        }

        public static BaseEnemyActor EnemyActor_Flamethrower(Level level, Vector2 position, OgmoObject objectData)
        {
            BaseEnemyActor enemyActor = new BaseEnemyActor(level, position, 48, 48, objectData, 3);
            enemyActor.AttackScript += enemyActor.EnemyAI_Flamethrower;
            // Only the off-state texture is set here, so it is also the image the split effect is
            // cut from.
            enemyActor.image = ImageBank.textureBank["Flamethrower_Off_Texture"];
            DefaultEffects(enemyActor, level, "Flamethrower");
            return enemyActor;
        }

        public static BaseEnemyActor EnemyActor_FallingSpike(Level level, Vector2 position, OgmoObject objectData)
        {
            // The body is 96 tall, so the placed position is pushed down 24 on Y. For example, an
            // object at (240, 96) spawns its body at (240, 120).
            Vector2 actualPositionModifier = new Vector2(0, 24);
            BaseEnemyActor enemyActor = new BaseEnemyActor(level, position + actualPositionModifier, 48, 96, objectData, 3);
            enemyActor.AttackScript += enemyActor.EnemyAI_FallingSpike;
            // Unlike the other factories, this one also subscribes a contact handler and a reset
            // handler.
            enemyActor.ContactScript += enemyActor.EnemyContact_FallingSpike;
            enemyActor.ResetScript += enemyActor.EnemyReset_FallingSpike;
            enemyActor.image = ImageBank.textureBank["FallingSpike_Red_Texture"];
            DefaultEffects(enemyActor, level, "FallingSpike");
            return enemyActor;
        }

        /// <summary>
        /// Adds the effects every enemy kind shares: a red blood spray and a split effect cut from
        /// the actor's current image and labelled with the kind name. It changes the actor in place
        /// and returns the same instance, so callers may ignore the return value.
        /// </summary>
        private static BaseEnemyActor DefaultEffects(BaseEnemyActor enemyActor, Level level, string name)
        {
            enemyActor.bloodEffect = new BloodEffect(level.Handler.GraphicsDevice, 20, 0.3f, 2f, 20, Color.Red);
            enemyActor.bloodEffect.SprayDistancePower = 20;
            enemyActor.splitEffect = new SplitEffect(level.Handler.GraphicsDevice, enemyActor.image, name);
            enemyActor.splitEffect.Linear = true;
            enemyActor.splitEffect.Speed = 5;
            enemyActor.splitEffect.ChangeTime(1.5f);
            enemyActor.splitEffect.Flicker = true;
            return enemyActor;
        }
    }

    /// <summary>
    /// A boss that starts at health 3 and flies a zig-zag path while idle. When the player's sword
    /// hits it while it is not invincible, it switches to an attack run: it drops spike balls at
    /// three fixed points and then flies back to where it started.
    /// </summary>
    class BossMoth : BaseBossActor
    {
        #region Fields
        /// <summary>
        /// Idling is the zig-zag flight with the body enabled. Attacking disables the body and runs
        /// the spike-drop sequence, which spikesAdded drives.
        /// </summary>
        enum AttackState { Idling, Attacking };
        AttackState attackState;

        Animation idle;

        /// <summary>
        /// Delays a change of horizontal direction. It only advances while xDirection points away
        /// from the player's side.
        /// </summary>
        Timer moveTimer;
        float xDirection;
        float xSpeed;
        float ySpeed;

        const int initialHealth = 3;

        Timer invincibleTimer;
        /// <summary>
        /// Counts the spike balls dropped in the current attack run, from 0 to 3, and so picks the
        /// waypoint the moth heads for next.
        /// </summary>
        int spikesAdded;

        /// <summary>
        /// Sets the vertical direction of idle flight: false climbs until TouchesTop, true descends
        /// until TouchesBottom.
        /// </summary>
        bool touchedTop;
        /// <summary>
        /// Records that the health 1 attack run has already been repeated once.
        /// </summary>
        bool doubleDrop;
        #endregion
        #region Constructors
        public BossMoth(Level level, Vector2 position)
            : base(level, position)
        {
            // The animation frames are 150 by 150, but the collision body is shrunk to 115 square
            // on the next lines.
            idle = new Animation(level.ContentManager.Load<Texture2D>("assets/bosses/moth/moth_animation"), body, true, true, 0.05f, 150, 150);
            body.Width = 115;
            body.Height = 115;
            body.BeforeCollision += new CollisionBody.CollisionHandler(BeforeCollision);

            // Reset creates the timers and sets every per-fight field, so the constructor relies
            // on it instead of setting them itself.
            Reset();

            // The intro captions are queued on the level each time a boss is constructed; the
            // death captions go into deathCaptions instead.
            level.AddCaption(new Level.Caption("Moth", "Moth, I am!"));
            level.AddCaption(new Level.Caption("Player", "Enemy..."));
            level.AddCaption(new Level.Caption("Moth", "Prepare yourself."));
            level.AddCaption(new Level.Caption("Player", "Agreed!"));
            deathCaptions.Add(new Level.Caption("Player", "Goodbye, Moth."));
            deathCaptions.Add(new Level.Caption("Player", "Perhaps dark cave hides the answer..."));
        }
        #endregion
        #region Methods
        /// <summary>
        /// Starts an attack run when the player's sword touches the moth while it is not invincible
        /// and health is 6 or less, a range that includes the starting value of 3.
        /// CheckForSwordStrike decides the collision result on every contact, whatever the checks
        /// above found.
        /// </summary>
        public bool BeforeCollision(CollisionBody body1, CollisionBody body2, Vector2 direction)
        {
            if (!invincible)
            {
                if (body2.CollisionNumber == CollisionBody.CollisionType.PlayerSword)
                {
                    if (health <= 6)
                    {
                        attackState = AttackState.Attacking;
                    }
                }
            }

            return CheckForSwordStrike(body1, body2, direction);
        }

        protected override void BossUpdate(GameTime gameTime)
        {
            #region Fields Update
            // Speed rises as health falls: health 3 gives x 4 and y 6, health 2 gives 6 and 8,
            // health 1 gives 8 and 10. Any other value keeps the last speeds, such as the 5 and 5
            // that Reset sets before the first update.
            switch (health)
            {
                case 3: xSpeed = 4; ySpeed = 6; break;
                case 2: xSpeed = 6; ySpeed = 8; break;
                case 1: xSpeed = 8; ySpeed = 10; break;
            }
            #endregion


            body.InCollisionStep();
            #region Orientation and Moving
            OrientToPlayer();

            // Because && short-circuits, moveTimer only ticks while the player is on the other
            // side from xDirection. Once the timer fires, xDirection is set to match playerLeft.
            if (playerLeft && xDirection == 1 && moveTimer.UpdateTimerAndCheck(gameTime))
            {
                xDirection = -1;
            }

            if (!playerLeft && xDirection == -1 && moveTimer.UpdateTimerAndCheck(gameTime))
            {
                xDirection = 1;
            }

            if (attackState == AttackState.Idling)
            {
                // Turns the body back on, since the attack run disables it.
                body.Disabled = false;

                if (!touchedTop)
                {
                    // Negative y moves the moth upward. For example, at health 2 it moves 6
                    // sideways and 8 up per update until TouchesTop.
                    body.Move(xDirection * xSpeed, -1 * ySpeed);

                    if (TouchesTop())
                    {
                        touchedTop = true;
                    }
                }
                else
                {
                    body.Move(xDirection * xSpeed, 1 * ySpeed);

                    if (TouchesBottom())
                    {
                        touchedTop = false;
                    }
                }

                // Invincibility only counts down during idle flight, so time spent in an attack
                // run does not shorten it.
                if (invincible)
                {
                    if (invincibleTimer.UpdateTimerAndCheck(gameTime))
                    {
                        invincible = false;
                    }
                }
            }
            #endregion
            #region Attack
            if (attackState == AttackState.Attacking)
            {
                #region Attack Podium Logic
                // The body stays disabled for the whole run and is only turned back on by the idle
                // branch.
                body.Disabled = true;

                Vector2 posOne = new Vector2(100, 50);
                // posTwo works out to (648, 50), so the three waypoints run left to right along y
                // 50.
                Vector2 posTwo = new Vector2(1196 - 500 - 48, 50);
                Vector2 posThree = new Vector2(1196, 50);
                
                // The stages are separate ifs, not else-ifs. The update that drops a spike
                // therefore also starts moving toward the next waypoint in the same frame.
                if (spikesAdded == 0)
                {
                    MoveToVector2(xSpeed, posOne);

                    if (CloseTo(posOne))
                    {
                        AddSpike();
                    }
                }
                if (spikesAdded == 1)
                {
                    MoveToVector2(xSpeed, posTwo);

                    if (CloseTo(posTwo))
                    {
                        AddSpike();
                    }
                }
                if (spikesAdded == 2)
                {
                    MoveToVector2(xSpeed, posThree);
                        
                    if (CloseTo(posThree))
                    {
                        AddSpike();
                    }
                }
                if (spikesAdded == 3)
                {
                    MoveToVector2(xSpeed, initialPosition);

                    if (CloseTo(initialPosition))
                    {
                        // At health 1, the first return sets doubleDrop and stays in Attacking, so
                        // the three-spike run repeats once, for six spikes in all. At any other
                        // health, or on the second return, the moth goes back to idling.
                        if (health != 1 || doubleDrop)
                        {
                            attackState = AttackState.Idling;
                        }
                        else
                        {
                            doubleDrop = true;
                        }
                        spikesAdded = 0;
                        // Resetting spikesAdded restarts the waypoint sequence, and setting
                        // touchedTop to true makes the next idle flight start downward.
                        touchedTop = true;
                    }
                }
                #endregion
            }
            #endregion
        }

        /// <summary>
        /// Spawns a spike ball at the moth's current position with no level object data and puts it
        /// into play at once. Incrementing spikesAdded moves BossUpdate on to the next waypoint.
        /// </summary>
        private void AddSpike()
        {
            AudioHandler.PlaySoundEffect("gravity");
            var enemyActor = EnemyGenerators.EnemyActor_SpikeBall(level, body.Position, null);
            enemyActor.Instantiate();
            spikesAdded++;
        }

        protected override void DrawSomething(SpriteBatch spriteBatch, GameTime gameTime)
        {
            base.DrawSomething(spriteBatch, gameTime);

            // The tint is set after base.DrawSomething, so it only affects the idle animation
            // drawn below.
            if (attackState == AttackState.Attacking)
            {
                tintColor = Color.Black;
            }

            if (health <= 5)
            {
                // Spin is added on each draw call and grows with speed: at health 2 (xSpeed 6) the
                // body turns 12 degrees per call. The starting health of 3 already meets the 5 or
                // less test.
                body.Rotation += MathHelper.ToRadians(xSpeed * 2);
            }

            idle.Update(gameTime);
            idle.Draw(spriteBatch, tintColor, false, Animation.AnimationLocation.Center);
        }

        /// <summary>
        /// Restores the start-of-fight state: health 3, idle, moving left, fresh timers and upright
        /// rotation. It also calls level.WipeEnemies and turns the body back on, which an attack
        /// run leaves disabled.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            health = initialHealth;
            attackState = AttackState.Idling;
            xSpeed = 5;
            xDirection = -1;
            moveTimer = new Timer(1);
            invincibleTimer = new Timer(5);
            spikesAdded = 0;
            ySpeed = 5;
            touchedTop = false;
            doubleDrop = false;
            body.Rotation = 0f;
            level.WipeEnemies();
            body.Disabled = false;
        }
        #endregion
    }

    /// <summary>
    /// A game component that owns the storage device and the single static saveData. Save and Load
    /// are static so any code can call them. Both do nothing in trial mode or before the device
    /// reports ready, and an exception in either one prompts the player to pick a device.
    /// </summary>
    public class SaveHandler : Microsoft.Xna.Framework.DrawableGameComponent
    {
        /// <summary>
        /// XmlSerializer only handles public fields and properties and needs a parameterless
        /// constructor, so every stored value in saveData must stay public.
        /// </summary>
        static XmlSerializer GameSaveDataSerializer = new XmlSerializer(typeof(saveData));
        const string strContainerName = "Mute Crimson";
        const string strFileName = "CRIMSON.XML";
        private static saveData gameSaveData;
        private static bool loaded;
        private static SharedSaveDevice saveDevice;
        /// <summary>
        /// Tracks whether the full game was owned at the last check, so Update can save once when
        /// trial mode ends during a session.
        /// </summary>
        bool purchased;
        #region Properties
        public static saveData GameSaveData
        {
            get { return SaveHandler.gameSaveData; }
            set { SaveHandler.gameSaveData = value; }
        }
        public static bool Loaded
        {
            get { return SaveHandler.loaded; }
        }
        public static SharedSaveDevice SaveDevice
        {
            get { return SaveHandler.saveDevice; }
        }
        #endregion

        /// <summary>
        /// The serialized form of all progress. Levels and collectibles are stored as string keys
        /// made by returnString. Times live in two parallel lists: timeString holds the keys and
        /// timeInts holds the value at the same index, so the two must grow together.
        /// </summary>
        public class saveData
        {
            #region Data Fields
            public float titleSafeRatio;
            public float currentBGVolume; //Current volume of music
            public float currentSFXVolume;//Current volume of sound effects

            public List<string> levelsComplete;
            public List<string> collectiblesCollected;
            public int LastLevel;
            public int LastChapter;
            public bool dialogueDisabled;
            public List<string> timeString;
            public List<int> timeInts;

            public bool GameComplete;

            public float deadzone;
            #endregion
            #region Properties
            /// <summary>
            /// Counts the entries in timeInts; both time medals in MedalHandler need at least 47.
            /// </summary>
            public int AmountOfTimeRecords
            {
                get { return timeInts.Count; }
            }
            #endregion

            /// <summary>
            /// The defaults used for a new game and whenever no save file exists: full volume, a
            /// 0.15 deadzone, a 0.9 title safe ratio and empty lists. XmlSerializer also calls this
            /// constructor before it fills the fields from a file.
            /// </summary>
            public saveData()
            {
                currentBGVolume = 1.0f;
                currentSFXVolume = 1.0f;
                deadzone = 0.15f;

                ResetScreenData();
                levelsComplete = new List<string>();
                collectiblesCollected = new List<string>();
                timeString = new List<string>();
                timeInts = new List<int>();
            }

            public void ResetScreenData()
            {
                titleSafeRatio = .9f;
            }

            /// <summary>
            /// Adding the same level twice has no effect, so as long as entries come in through
            /// this method, levelsComplete.Count is the number of distinct completed levels that
            /// the medal thresholds check.
            /// </summary>
            public void ImprintLevel(int level, int chapter)
            {
                string tempString = returnString(level, chapter);
                if (!levelsComplete.Contains(tempString))
                {
                    levelsComplete.Add(tempString);
                }
            }

            public void ImprintCollectible(int level, int chapter)
            {
                string tempString = returnString(level, chapter);
                if (!collectiblesCollected.Contains(tempString))
                {
                    collectiblesCollected.Add(tempString);
                }
            }

            public bool ContainsLevel(int level, int chapter)
            {
                string tempString = returnString(level, chapter);
                if (levelsComplete.Contains(tempString))
                {
                    return true;
                }
                return false;
            }

            public bool ContainsCollectible(int level, int chapter)
            {
                string tempString = returnString(level, chapter);
                if (collectiblesCollected.Contains(tempString))
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// The key format shared by every lookup. For example, level 4, chapter 2 gives
            /// "level-4-2", and level 2, chapter 4 gives a different key.
            /// </summary>
            string returnString(int level, int chapter)
            {
                return "level-" + level + "-" + chapter;
            }

            /// <summary>
            /// Stores the time divided by 60 and truncated, keeping only the lowest value per key.
            /// For example, 185.0 stores 3; a later 119.0 replaces it with 1, while 200.0 is
            /// ignored. A new key is appended to both lists together so they stay aligned by index.
            /// </summary>
            public void AddTime(int level, int chapter, double time)
            {
                
                if (!timeString.Contains(returnString(level,chapter)))
                {
                    timeString.Add(returnString(level, chapter));
                    timeInts.Add((int)(time / 60.0));
                }
                else
                {
                    if (timeInts[FindIndex(returnString(level, chapter))] > (int)(time / 60.0))
                    {
                        timeInts[FindIndex(returnString(level, chapter))] = (int)(time / 60.0);
                    }
                }
            }

            /// <summary>
            /// Searches timeString in order and returns -1 when the key is absent. Callers check
            /// Contains first, so they never index timeInts with -1.
            /// </summary>
            int FindIndex(string tempString)
            {
                for (int i = 0; i < timeString.Count; i++)
                {
                    if (timeString[i] == tempString)
                    {
                        return i;
                    }
                }
                return -1;
            }

            /// <summary>
            /// Returns 0 both for a level with no record and for a stored value of 0.
            /// </summary>
            public double ReturnTime(int level, int chapter)
            {
                if (timeString.Contains(returnString(level, chapter)))
                {
                    return timeInts[FindIndex(returnString(level, chapter))];
                }
                return 0;
            }

            /// <summary>
            /// Adds up every stored value; the medals compare the total with 50*60 and 35*60.
            /// </summary>
            public int ReturnTotalTime()
            {
                int total = 0;
                foreach (int i in timeInts)
                {
                    total += i;
                }
                return total;
            }
        };

        public SaveHandler(Game game)
            : base(game)
        {
            // Creating the component replaces any existing static data with defaults.
            gameSaveData = new saveData();
        }

        /// <summary>
        /// Registers the gamer services and storage device components, then wires the device
        /// events. Only a completed device selection loads data. Closing the reselect prompt sets
        /// Loaded to true without loading, and cancel and disconnect events are just marked
        /// handled.
        /// </summary>
        public override void Initialize()
        {
            base.Game.Components.Add(new GamerServicesComponent(base.Game));

            SharedSaveDevice savedevice = new SharedSaveDevice();
            base.Game.Components.Add(savedevice);
            savedevice.DeviceSelected += (s, e) =>
            {
                SaveHandler.saveDevice = (EasyStorage.SharedSaveDevice)s;
                Load();
                SaveHandler.loaded = true;
            };

            savedevice.DeviceReselectPromptClosed += (s, e) =>
            {
                SaveHandler.loaded = true;
            };

            savedevice.DeviceSelectorCanceled += (s, e) =>
            {
                e.Response = SaveDeviceEventResponse.Handled;
            };

            savedevice.DeviceDisconnected += (s, e) =>
            {
                e.Response = SaveDeviceEventResponse.Handled;
            };

            // The device is stored before any selection is made, so Save and Load can run early;
            // they check IsReady first.
            SaveHandler.saveDevice = savedevice;

            // If the game is already owned at startup, no purchase-time save is pending.
            if (!Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
            {
                purchased = true;
            }
            base.Initialize();
        }

        protected override void LoadContent()
        {
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            #region Saving After Purchase
            // Fires once when trial mode ends during play and writes the progress made so far.
            if (!Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
            {
                if (!purchased)
                {
                    SaveHandler.Save();
                    purchased = true;
                }
            }
            #endregion

            base.Update(gameTime);
        }

        /// <summary>
        /// Writes GameSaveData through SaveStream. It is skipped in trial mode or when the device
        /// is not ready. Any exception is caught and turned into a device prompt.
        /// </summary>
        public static void Save()
        {
            try
            {
                if (!Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                {
                    if (SaveHandler.SaveDevice.IsReady)
                    {
                        SaveHandler.SaveDevice.Save(SaveHandler.strContainerName, SaveHandler.strFileName, SaveStream);
                    }
                }
            }
            catch
            {
                SaveHandler.SaveDevice.PromptForDevice();
            }
        }
        private static void SaveStream(Stream stream)
        {
            GameSaveDataSerializer.Serialize(stream, GameSaveData);
        }

        /// <summary>
        /// Replaces GameSaveData from the file when the file exists, or with defaults when the
        /// device is ready but the file is missing. In trial mode, or with no ready device, the
        /// current data is kept.
        /// </summary>
        public static void Load()
        {
            try
            {
                if (!Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                {
                    if (SaveHandler.SaveDevice.IsReady)
                    {
                        if (SaveHandler.SaveDevice.FileExists(SaveHandler.strContainerName, SaveHandler.strFileName))
                        {
                            SaveHandler.SaveDevice.Load(SaveHandler.strContainerName, SaveHandler.strFileName, LoadStream);
                        }
                        else
                        {
                            GameSaveData = new saveData();
                        }
                    }
                }
            }
            catch
            {
                SaveHandler.SaveDevice.PromptForDevice();
            }
        }

        private static void LoadStream(Stream stream)
        {
            GameSaveData = (saveData)GameSaveDataSerializer.Deserialize(stream); //Set New Data - with current
        }

        /// <summary>
        /// Puts the title safe ratio back to 0.9 without touching any other progress.
        /// </summary>
        public static void ResetScreenDisplay()
        {
            gameSaveData.ResetScreenData();
        }
    }
    /// <summary>
    /// Holds the static medal list, which Initialize rebuilds. Each update polls every medal's
    /// condition against SaveHandler.GameSaveData.
    /// </summary>
    public class MedalHandler : Microsoft.Xna.Framework.DrawableGameComponent
    {
        SpriteBatch spriteBatch;

        public static List<Medal> medalList;
        #region Constructors
        public MedalHandler(Game game) : base(game)
        {
            
        }
        #endregion

        #region XNA Methods
        public override void Initialize()
        {
            BuildMedals();
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(base.Game.GraphicsDevice);
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // Order matters: Master Ninja is last in the list, so within a single update it
            // already sees the unlocks made earlier in this loop.
            foreach (Medal medal in medalList)
            {
                medal.Update(gameTime);
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();
            foreach (Medal medal in medalList)
            {
                medal.Draw(spriteBatch);
            }
            spriteBatch.End();
            base.Draw(gameTime);
        }
        #endregion
        #region Regular Methods
        /// <summary>
        /// Each condition reads live save data on every call, so unlocks come from progress rather
        /// than being stored. The thresholds are 23 completed levels, game completion, 47 time
        /// records with a total of at most 3000 or 2100, and 20 or 40 collectibles.
        /// </summary>
        public void BuildMedals()
        {
            medalList = new List<Medal>();
            medalList.Add(new Medal("On The Run:", "Complete Half the Game", null));
            // Each condition is attached to the medal just added, which is found at the end of the
            // list.
            medalList[medalList.Count - 1].Condition += () => 
            {if (SaveHandler.GameSaveData.levelsComplete.Count >= 23){return true;} return false;};

            medalList.Add(new Medal("The Divide:", "Beat the Game", null));
            medalList[medalList.Count - 1].Condition += () =>
            { if (SaveHandler.GameSaveData.GameComplete) { return true; } return false; };

            medalList.Add(new Medal("End Games:", "Beat the Game in 50 Minutes", null));
            medalList[medalList.Count - 1].Condition += () =>
            {if (SaveHandler.GameSaveData.AmountOfTimeRecords >= 47 && SaveHandler.GameSaveData.ReturnTotalTime() <= 50*60){return true;} return false;};

            medalList.Add(new Medal("Run NINJA:", "Beat the Game in 35 Minutes", null));
            medalList[medalList.Count - 1].Condition += () =>
            { if (SaveHandler.GameSaveData.AmountOfTimeRecords >= 47 && SaveHandler.GameSaveData.ReturnTotalTime() <= 35 * 60) { return true; } return false; };

            medalList.Add(new Medal("Collecting:", "Collect Half the Collectibles", null));
            medalList[medalList.Count - 1].Condition += () =>
            { if (SaveHandler.GameSaveData.collectiblesCollected.Count >= 20) { return true; } return false; };

            medalList.Add(new Medal("The Collector:", "Collect All the Collectibles", null));
            medalList[medalList.Count - 1].Condition += () =>
            { if (SaveHandler.GameSaveData.collectiblesCollected.Count >= 40) { return true; } return false; };

            medalList.Add(new Medal("Master Ninja:", "100% Done", null));
            medalList[medalList.Count - 1].Condition += () =>
            {
                // Stops at Count-1 to skip the last medal, which is this one, so it unlocks once
                // every other medal is unlocked.
                for (int i = 0; i < medalList.Count-1; i++)
                {
                    if (!medalList[i].Unlocked)
                    { return false; }
                }
                return true;
            };
        }

        /// <summary>
        /// A single achievement. Condition is polled on each update, and once it returns true the
        /// medal stays unlocked for the life of this object.
        /// </summary>
        public class Medal
        {
            #region Delegate Setup
            public delegate bool Conditional();
            public Conditional Condition;
            #endregion
            #region Fields
            Texture2D image;
            string name;
            string description;

            bool unlocked;
            /// <summary>
            /// popup and popupTimer drive a five second on-screen notice, and firstCheck holds that
            /// notice back until save data has loaded.
            /// </summary>
            bool popup;
            double popupTimer;

            bool firstCheck;
            #endregion
            #region Properties
            public Texture2D Image
            {
                get { return image; }
            }
            public string Name
            {
                get { return name; }
            }
            public string Description
            {
                get { return description; }
            }

            public bool Unlocked
            {
                get { return unlocked; }
            }
            #endregion
            #region Methods
            public Medal(string name, string description, Texture2D image)
            {
                this.name = name;
                this.description = description;
                this.image = image;
                firstCheck = true;
            }

            public void Update(GameTime gameTime)
            {
                // Condition is evaluated on every update, even after the medal has unlocked.
                if (Condition() && !unlocked)
                {
                    unlocked = true;
                    // Unlocks found before SaveHandler.Loaded turns true, or on the update where
                    // it first does, stay silent, because firstCheck is only cleared after this
                    // check. Every unlock also saves.
                    if (!firstCheck)
                    {
                        popup = true;
                    }
                    SaveHandler.Save();
                }

                if (popup)
                {
                    // Adds up elapsed game time; after 5 seconds the popup hides and the timer
                    // goes back to 0.
                    popupTimer += gameTime.ElapsedGameTime.TotalSeconds;
                    if (popupTimer >= 5)
                    {
                        popup = false;
                        popupTimer = 0;
                    }
                }

                if (SaveHandler.Loaded)
                {
                    firstCheck = false;
                }
            }

            public void Draw(SpriteBatch spriteBatch)
            {
                if (popup)
                {
                    if (image != null)
                    {
                        // Draws the image at triple scale against the top-right corner. For
                        // example, a 32-wide image on a 1280-wide screen is placed at x 1184.
                        spriteBatch.Draw(image, new Vector2(ProjectCrimsonNinja.ScreenWidth - image.Width * 3, 0), null, Color.White, 0f, Vector2.Zero, 3, SpriteEffects.None, 1);
                    }
                }
            }
            #endregion

        }
        #endregion
    }
}

/*
 * Builds a playable tile level from an Ogmo level. The constructor reads the collision grid, puts
 * a solid-tile actor on each solid cell and an actor on the cell under each named object, and
 * loads two drawing layers. It then marks collision-type objects as solid and fills a per-pixel
 * collision mesh. Each frame, Update computes the visible cell window (x1, y1, x2, y2) that Draw
 * and DrawLayer loop over, and it turns object tiles on or off by camera distance, so Draw needs
 * Update to have run first. The object grid is static, which lets the static InstantiateTiles wake
 * tiles near any body; the other methods answer grid queries for bodies and broadcast resets,
 * defeats and shouts to every object tile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OgmoXNA;
using OgmoXNA.Layers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectCrimsonNinja
{
    /// <summary>
    /// Each construction replaces the static object grid and level size, so the static members
    /// always refer to the most recently built level.
    /// </summary>
    class TileManager
    {
        Level level;
        /// <summary>
        /// Object tile per cell, null where the cell is empty; static so InstantiateTiles can reach
        /// it without an instance.
        /// </summary>
        static ObjectTile[,] objectTileGrid;
        public static ObjectTile[,] ObjectTileGrid { get { return objectTileGrid; } }
        /// <summary>
        /// Cell grid where 1 means solid. It starts as the Ogmo layer data and gains a 1 for each
        /// object whose body is collision-type, so the queries below treat those objects as walls.
        /// </summary>
        int[,] collisionGrid;
        /// <summary>
        /// Per-pixel solid map, 1 meaning solid, built once in the constructor and handed out by
        /// ReturnGridMesh.
        /// </summary>
        byte[,] collisionGridMesh;
        #region Safe Array Functions

        /// <summary>
        /// Level size in pixels (cells times tile size) despite the Grid in the name; static and
        /// overwritten by each constructor.
        /// </summary>
        public static int LevelGridWidth;
        public static int LevelGridHeight;
        /// <summary>
        /// Clamps both indices to the array edges, so an out-of-range index reads the nearest edge
        /// cell instead of throwing; for example x = -3 reads column 0.
        /// </summary>
        T SafeArray<T>(T[,] array, int x, int y) //returns specific tile from grid, with bounds checking
        {
            x = XBound(array, x);
            y = YBound(array, y);
            return array[x, y];
        }

        int XBound<T>(T[,] array, int x) //bounds x so as to not access indices outside the array
        {
            if (x < 0) return 0;
            if (x > array.GetLength(0) - 1) return array.GetLength(0) - 1;
            return x;
        }

        /// <summary>
        /// Same clamping as XBound, applied to the second dimension.
        /// </summary>
        int YBound<T>(T[,] array, int y)
        {
            if (y < 0) return 0;
            if (y > array.GetLength(1) - 1) return array.GetLength(1) - 1;
            return y;
        }
        #endregion


        /// <summary>
        /// Drawable tiles per cell for the two Ogmo tile layers, each one cell larger than the
        /// collision grid in both dimensions.
        /// </summary>
        DrawingTile[,] frontDrawingTileLayer;
        DrawingTile[,] secondDrawingTileLayer;
        /// <summary>
        /// Camera rectangle pushed out by one tile, rebuilt by Update each frame and used there to
        /// decide which object tiles are instantiated.
        /// </summary>
        Rectangle gameAreaRectangle;
        public Rectangle GameAreaRectangle { get { return gameAreaRectangle; } }
        /// <summary>
        /// The order of steps matters. collisionGrid must be read before the object grid and draw
        /// layers are sized from it. Solid tiles are placed before object tiles, so an object in
        /// the same cell replaces the solid actor. Collision-type objects are folded into
        /// collisionGrid before the mesh is built, so the mesh includes them.
        /// </summary>
        public TileManager(Level level, OgmoLevel ogmoLevel)
        {
            this.level = level;

            collisionGrid = ogmoLevel.GetLayer<OgmoGridLayer>("CollisionGrid").RawData;

            objectTileGrid = new ObjectTile[collisionGrid.GetLength(0), collisionGrid.GetLength(1)];

            //Generators
            CreateSolidTiles(collisionGrid);
            CreateActorTiles(ogmoLevel.GetLayer<OgmoObjectLayer>("ActorLayer").Objects);
            CreateDrawLayer(ogmoLevel.GetLayer<OgmoTileLayer>("FrontLayer").Tiles, ref frontDrawingTileLayer);
            CreateDrawLayer(ogmoLevel.GetLayer<OgmoTileLayer>("SecondLayer").Tiles, ref secondDrawingTileLayer);
            LevelGridWidth = collisionGrid.GetLength(0) * Tile.Width;
            LevelGridHeight = collisionGrid.GetLength(1) * Tile.Height;

            
            
            // Marking a cell 1 only where an object tile exists means every 1 in collisionGrid has
            // a non-null object tile, which FindNearestTile relies on when it reads that tile's
            // body. Startup actors are instantiated here once, before any Update.
            for (int i = 0; i < objectTileGrid.GetLength(0); i++)
            {
                for (int j = 0; j < objectTileGrid.GetLength(1); j++)
                {
                    if (objectTileGrid[i, j] != null)
                    {
                        if (objectTileGrid[i, j].LinkedActor.Body.CollisionNumber == CollisionBody.CollisionType.Collision)
                        {
                            collisionGrid[i, j] = 1;
                        } if(objectTileGrid[i, j].LinkedActor.StartupActor)
                        {
                            objectTileGrid[i, j].LinkedActor.Instantiate();
                        }
                    }
                }
            }

            

            // For each solid cell, the mesh marks a block one tile in size, centred on that cell's
            // pixel position. Example if tiles were 16 by 16 on a 10 by 10 grid: the mesh is 152
            // by 152, cell (0,0) fills pixels 0 to 7 on each axis once its negative half is
            // dropped, and cell (9,9) fills 136 to 151.
            collisionGridMesh = new byte[(collisionGrid.GetLength(0) * Tile.Width) - Tile.Width/2, (collisionGrid.GetLength(1) * Tile.Height) - Tile.Height/2];
            for (int i = 0; i < collisionGrid.GetLength(0); i ++)
            {
                for (int j = 0; j < collisionGrid.GetLength(1); j++)
                {
                    if (collisionGrid[i,j] == 1)
                    {
                        // For the last column or row the block ends exactly on the mesh's last
                        // index, so only the negative side needs the check below.
                        for (int x = (i * Tile.Width) - Tile.Width/2; x < ((i * Tile.Width) - Tile.Width/2) + Tile.Width; x ++)
                        {
                            for (int y = (j * Tile.Height) - Tile.Height/2; y < ((j * Tile.Height) - Tile.Height/2) + Tile.Height; y ++)
                            {
                                if (x >= 0 && y >= 0)
                                {
                                    collisionGridMesh[x, y] = 1;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the game area and the visible cell window from the camera, then instantiates or
        /// deinstantiates object tiles inside that window.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            Rectangle cameraRect = Level.LevelCamera.CameraRectangle;

            int offset = 1;

            // Left and top move out by one tile while width and height grow by one tile, so the
            // right and bottom edges stay at the camera's; the top shift uses Tile.Width.
            gameAreaRectangle = new Rectangle(cameraRect.Left - (Tile.Width * offset), cameraRect.Top - (Tile.Width * offset), cameraRect.Width + (Tile.Width * offset), cameraRect.Height + (Tile.Height * offset));

            
            // The window reaches five cells past the camera on each side, clamped to the grid, and
            // x2 and y2 are exclusive. Example if tiles were 16 pixels wide and the camera spans x
            // 0 to 320: x1 = -5 clamps to 0, and x2 = 25 unless the grid is narrower.
            int inSightOffset = 5;

            x1 = (cameraRect.Left / Tile.Width) - inSightOffset;
            if (x1 < 0) x1 = 0;
            y1 = (cameraRect.Top / Tile.Height) - inSightOffset;
            if (y1 < 0) y1 = 0;
            x2 = (cameraRect.Right / Tile.Width) + inSightOffset;
            if (x2 > objectTileGrid.GetLength(0)) x2 = objectTileGrid.GetLength(0);
            y2 = (cameraRect.Bottom / Tile.Height) + inSightOffset;
            if (y2 > objectTileGrid.GetLength(1)) y2 = objectTileGrid.GetLength(1);
            
            
            // Tiles outside the window keep whatever state they last had. Inside it, a tile whose
            // body misses the game area is deinstantiated. A tile whose body meets the area is
            // instantiated only if its actor is non-static or unmanaged, so static managed tiles
            // there are left as they are.
            for (int i = x1; i < x2; i++)
            {
                for (int j = y1; j < y2; j++)
                {
                    if (objectTileGrid[i, j] != null)
                    {
                        if (objectTileGrid[i, j].Body.Rectangle.Intersects(gameAreaRectangle))
                        {
                            if (!objectTileGrid[i, j].LinkedActor.Body.IsStatic || objectTileGrid[i, j].LinkedActor.Unmanaged)
                            {
                                objectTileGrid[i, j].Instantiate();
                            }
                            
                        } else
                        {
                            objectTileGrid[i,j].Deinstantiate();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws the front layer at depth 0.1 and the second layer at depth 0, then the static
        /// object tiles, all limited to the window from the last Update; before the first Update
        /// the window is empty and nothing is drawn.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            DrawLayer(frontDrawingTileLayer, spriteBatch, .1f);
            if (secondDrawingTileLayer != null)
            {
                DrawLayer(secondDrawingTileLayer, spriteBatch, 0);
            }
            
            for (int i = x1; i < x2; i ++)
            {
                for (int j = y1; j < y2; j ++)
                {
                    if (objectTileGrid[i, j] != null)
                    {
                        // Only tiles with static bodies are drawn by this loop; non-static object
                        // tiles are skipped.
                        if (objectTileGrid[i, j].Body.IsStatic)
                        {
                            objectTileGrid[i, j].LinkedActor.Draw(spriteBatch, gameTime);
                        } 
                    }
                }
            }
        }

        /// <summary>
        /// Visits the cells around the body's cell. The start is truncated and the end is a float
        /// bound, so the count varies. Example with 16-pixel tiles: a body at X 72 gives 4.5, so
        /// columns 3 through 6 are visited (6 &lt; 6.5); a body at X 64 gives exactly 4 and visits
        /// only 3, 4 and 5.
        /// </summary>
        public static void InstantiateTiles(CollisionBody body) //Instantiates tiles around a body
        {
            Vector2 bodyPos = GetPositionInGrid(body.Position);
            for (int i = ((int)bodyPos.X) - 1; i < bodyPos.X + 2; i ++)
            {
                for (int j = ((int)bodyPos.Y) - 1; j < bodyPos.Y + 2; j ++)
                {
                    // Explicit bounds checks, not clamping, so cells past the edge are skipped.
                    // Enemy and unmanaged actors are never instantiated here, and InCollisionStep
                    // runs on each tile right after it is instantiated.
                    if (i >= 0 && j >= 0 && i < objectTileGrid.GetLength(0) && j < objectTileGrid.GetLength(1) && objectTileGrid[i, j] != null && !(objectTileGrid[i, j].LinkedActor is BaseEnemyActor) && !objectTileGrid[i, j].LinkedActor.Unmanaged)
                    {
                        objectTileGrid[i, j].Instantiate();
                        objectTileGrid[i, j].Body.InCollisionStep();
                    }
                }
            }
        }

        /// <summary>
        /// Visible cell window, written by Update and read by Draw and DrawLayer; x2 and y2 are
        /// exclusive bounds.
        /// </summary>
        int x1;
        int x2;
        int y1;
        int y2;
        /// <summary>
        /// The window never exceeds the collision grid and each layer is one cell larger, so the
        /// indexing below stays in range; null cells are skipped.
        /// </summary>
        void DrawLayer(DrawingTile[,] layer, SpriteBatch spriteBatch, float depth)
        {
            for (int i = x1; i < x2; i++ ) 
            {
                for (int j = y1; j < y2; j ++) if (layer[i, j] != null)
                {
                    spriteBatch.Draw(layer[i, j].texture, layer[i, j].position, layer[i,j].rectangle, Color.White, 0, layer[i,j].drawingOrigin, 1f, SpriteEffects.None, depth);
                }
            }
        } 

        /// <summary>
        /// Only cells whose value is exactly 1 get a solid-tile actor, placed at that cell's pixel
        /// position.
        /// </summary>
        void CreateSolidTiles(int[,] collisionLayer)
        {
            for (int i = 0; i < collisionLayer.GetLength(0); i ++)
            {
                for (int j = 0; j < collisionLayer.GetLength(1); j ++)
                {
                    if (collisionLayer[i,j] == 1)
                    {
                        objectTileGrid[i, j] = new ObjectTile(new ObjectActor_SolidTile(level, GetPosition(i, j), null));
                    }
                }
            }
        }

        
        /// <summary>
        /// Pixel position of a cell's corner; example with 16-pixel tiles: cell (3,5) gives
        /// (48,80).
        /// </summary>
        Vector2 GetPosition(int i, int j)
        {
            Vector2 vector = new Vector2(i*Tile.Width, j*Tile.Height);
            return vector;
        }
        /// <summary>
        /// No rounding happens here; callers cast to int, which truncates, so (40, 8) with 16-pixel
        /// tiles gives (2.5, 0.5) and cell (2, 0).
        /// </summary>
        static Vector2 GetPositionInGrid(Vector2 vector)
        {
            Vector2 gridVector = new Vector2((vector.X / Tile.Width), (vector.Y / Tile.Height));
            return gridVector;
        }

        /// <summary>
        /// Returns the mesh array itself, so any change a caller makes to it is seen by this
        /// manager.
        /// </summary>
        public byte[,] ReturnGridMesh()
        {
            return collisionGridMesh;
        }

        /// <summary>
        /// Each object becomes an actor on the cell under its position. Object kinds are matched by
        /// substring and enemy kinds by exact name. The checks are not exclusive, so when a name
        /// matches several checks or two objects share a cell, the later assignment wins and
        /// replaces whatever was there, including a solid tile.
        /// </summary>
        void CreateActorTiles(OgmoObject[] objectLayer)
        {
            for (int i = 0; i < objectLayer.Length; i ++)
            {
                // The player is created and registered with the level but is not stored in the
                // object grid.
                if (objectLayer[i].Name == "PlayerActor") //IF THERE IS A PLAYER, THIS SETS THE PLAYER LINKED ACTOR
                {
                    PlayerActor playerActor = new PlayerActor(level, objectLayer[i].Position, objectLayer[i]);
                    level.SetPlayerOne(playerActor);
                }
                Vector2 atGridPos = GetPositionInGrid(objectLayer[i].Position);
                int x = (int)atGridPos.X;
                int y = (int)atGridPos.Y;

                if (objectLayer[i].Name.Contains("ObjectActor_Spikes"))
                {
                    objectTileGrid[x, y] = new ObjectTile(new ObjectActor_Spikes(level, GetPosition(x, y), objectLayer[i]));
                }
                //-----------------------------------------
                if (objectLayer[i].Name.Contains("ObjectActor_Hangrail"))
                {
                    objectTileGrid[x, y] = new ObjectTile(new ObjectActor_Hangrail(level, GetPosition(x, y), objectLayer[i]));
                }
                //-----------------------------------------
                if (objectLayer[i].Name.Contains("ObjectActor_Platform"))
                {
                    objectTileGrid[x, y] = new ObjectTile(new ObjectActor_Platform(level, GetPosition(x, y), objectLayer[i]));
                }
                if (objectLayer[i].Name.Contains("ObjectActor_CrumblePlatform"))
                {
                    objectTileGrid[x, y] = new ObjectTile(new ObjectActor_CrumblePlatform(level, GetPosition(x, y), objectLayer[i]));
                }
                if (objectLayer[i].Name.Contains("ObjectActor_ConveyorBelt"))
                {
                    objectTileGrid[x, y] = new ObjectTile(new ObjectActor_ConveyorBelt(level, GetPosition(x, y), objectLayer[i]));
                }
                if (objectLayer[i].Name.Contains("ObjectActor_MovingPlatform"))
                {
                    objectTileGrid[x, y] = new ObjectTile(new ObjectActor_MovingPlatform(level, GetPosition(x, y), objectLayer[i]));
                }
                if (objectLayer[i].Name.Contains("ObjectActor_Spinner"))
                {
                    objectTileGrid[x, y] = new ObjectTile(new ObjectActor_Spinner(level, GetPosition(x, y), objectLayer[i]));
                }
                // Matches any name containing Trigger, with or without the ObjectActor_ prefix.
                if (objectLayer[i].Name.Contains("Trigger"))
                {
                    objectTileGrid[x, y] = new ObjectTile(new ObjectActor_Trigger(level, GetPosition(x, y), objectLayer[i]));
                }
                //-------------------------------
                //-----------------------------------------
                if (objectLayer[i].Name.Contains("ObjectActor_Warp"))
                {
                    objectTileGrid[x, y] = new ObjectTile(new ObjectActor_Warp(level, GetPosition(x, y), objectLayer[i]));
                }
                //-----------------------------------------
                if (objectLayer[i].Name.Contains("ObjectActor_KeyButton"))
                {
                    objectTileGrid[x, y] = new ObjectTile(new ObjectActor_KeyButton(level, GetPosition(x, y), objectLayer[i]));
                }
                if (objectLayer[i].Name.Contains("ObjectActor_KeyDoor"))
                {
                    objectTileGrid[x, y] = new ObjectTile(new ObjectActor_KeyDoor(level, GetPosition(x, y), objectLayer[i]));
                }
                if (objectLayer[i].Name.Contains("ObjectActor_Coin"))
                {
                    objectTileGrid[x, y] = new ObjectTile(new ObjectActor_Coin(level, GetPosition(x, y), objectLayer[i]));
                }
                //-------------------------------

                //-----------------------------------------
                //ENEMIES
                if (objectLayer[i].Name == "EnemyActor_HatMummy")
                {
                    // Enemy-type actors, including the SpikeBall, ArrowShooter, FallingSpike and
                    // Flamethrower entries below, are built through EnemyGenerators instead of a
                    // constructor.
                    BaseEnemyActor enemyActor = EnemyGenerators.EnemyActor_HatMummy(level, GetPosition(x, y), objectLayer[i]);
                    objectTileGrid[x, y] = new ObjectTile(enemyActor);
                }
                //-----------------------------------------
                if (objectLayer[i].Name == "EnemyActor_DeathBall")
                {
                    BaseEnemyActor enemyActor = EnemyGenerators.EnemyActor_DeathBall(level, GetPosition(x, y), objectLayer[i]);
                    objectTileGrid[x, y] = new ObjectTile(enemyActor);
                }
                //-----------------------------------------
                if (objectLayer[i].Name == "EnemyActor_FastDog")
                {
                    BaseEnemyActor enemyActor = EnemyGenerators.EnemyActor_FastDog(level, GetPosition(x, y), objectLayer[i]);
                    objectTileGrid[x, y] = new ObjectTile(enemyActor);
                }
                //-----------------------------------------
                if (objectLayer[i].Name == "ObjectActor_SpikeBall")
                {
                    BaseEnemyActor enemyActor = EnemyGenerators.EnemyActor_SpikeBall(level, GetPosition(x, y), objectLayer[i]);
                    objectTileGrid[x, y] = new ObjectTile(enemyActor);
                }
                //-----------------------------------------
                if (objectLayer[i].Name == "ObjectActor_ArrowShooter")
                {
                    BaseEnemyActor enemyActor = EnemyGenerators.EnemyActor_ArrowShooter(level, GetPosition(x, y), objectLayer[i]);
                    objectTileGrid[x, y] = new ObjectTile(enemyActor);
                }
                //-----------------------------------------
                if (objectLayer[i].Name == "ObjectActor_FallingSpike")
                {
                    BaseEnemyActor enemyActor = EnemyGenerators.EnemyActor_FallingSpike(level, GetPosition(x, y), objectLayer[i]);
                    objectTileGrid[x, y] = new ObjectTile(enemyActor);
                }
                if (objectLayer[i].Name == "ObjectActor_Flamethrower")
                {
                    objectTileGrid[x, y] = new ObjectTile(EnemyGenerators.EnemyActor_Flamethrower(level, GetPosition(x, y), objectLayer[i]));
                }
                if(objectLayer[i].Name == "EnemyActor_Magician")
                {
                    objectTileGrid[x, y] = new ObjectTile(EnemyGenerators.EnemyActor_Magician(level, GetPosition(x, y), objectLayer[i]));
                }
            }
        }

        /// <summary>
        /// Needs collisionGrid to be set already, since the layer is sized from it. Each Ogmo tile
        /// is stored at the cell under its position, and cells with no tile stay null.
        /// </summary>
        void CreateDrawLayer(OgmoTile[] tileSet, ref DrawingTile[,] drawingLayer)
        {
            drawingLayer = new DrawingTile[collisionGrid.GetLength(0) + 1, collisionGrid.GetLength(1) + 1];
            for (int i = 0; i < tileSet.Length; i ++)
            {
                Vector2 tilePos = GetPositionInGrid(tileSet[i].Position);
                drawingLayer[(int)tilePos.X, (int)tilePos.Y] = new DrawingTile(tileSet[i]);
            }
        }


        /// <summary>
        /// Finds the closest solid cell in the four directions and returns its direction. With
        /// snapBody set, it also flips and rotates the body for a wall or ceiling and moves it
        /// flush against that cell; without it, the body is untouched.
        /// </summary>
        public Direction FindNearestTile(CollisionBody body, bool snapBody)
        {
            // The position is cast to int before dividing, so the division is integer division and
            // truncates.
            int atGridX = (int)body.Position.X / Tile.Width;
            int atGridY = (int)body.Position.Y / Tile.Height;
            
            Vector2 place = body.Position;
            Direction direction = Direction.DOWN;
            int upTile = 0;
            int rightTile = 0;
            int downTile = 0;
            int leftTile = 0;

            List<int> distanceList = NearestTiles(body);
                upTile = distanceList[(int)Direction.UP];
                rightTile = distanceList[(int)Direction.RIGHT];
                downTile = distanceList[(int)Direction.DOWN];
                leftTile = distanceList[(int)Direction.LEFT];

                // A side whose scan ran off the grid without meeting a solid cell is never chosen.
                if (SafeArray(collisionGrid, atGridX, atGridY - upTile) != 1) upTile = int.MaxValue;
                if (SafeArray(collisionGrid, atGridX + rightTile, atGridY) != 1) rightTile = int.MaxValue;
                if (SafeArray(collisionGrid, atGridX, atGridY + downTile) != 1) downTile = int.MaxValue;
                if (SafeArray(collisionGrid, atGridX - leftTile, atGridY) != 1) leftTile = int.MaxValue;

                // Left and right win only on a strict minimum. Up and down also win ties with a
                // side, so a body equally close to a wall and a floor is handled as floor or
                // ceiling. If no branch matches, the result stays DOWN and the body stays where
                // it is.
                if (leftTile < rightTile && leftTile < downTile && leftTile < upTile)
                {
                    direction = Direction.LEFT;
                    if (snapBody)
                    {
                        body.FlipBody();
                        body.Rotation = MathHelper.ToRadians(90);
                    }
                   
                    // The body is placed half a tile plus half its own width to the right of the
                    // wall tile's X, keeping the tile's Y. Example with 16-pixel tiles, a tile at
                    // X 32 and a body 10 wide: X = 32 + 8 + 5 = 45.
                    place = new Vector2(SafeArray(objectTileGrid, atGridX - leftTile, atGridY).Body.Position.X + Tile.Width / 2 + body.Width / 2, SafeArray(objectTileGrid, atGridX - leftTile, atGridY).Body.Position.Y);
                }
                else if (rightTile < leftTile && rightTile < downTile && rightTile < upTile)
                {
                    direction = Direction.RIGHT;
                    if (snapBody)
                    {
                        body.FlipBody();
                        body.Rotation = MathHelper.ToRadians(270);
                    }
                    // Mirror of the left case: half a tile plus half the body width to the left of
                    // the tile's X.
                    place = new Vector2(SafeArray(objectTileGrid, atGridX + rightTile, atGridY).Body.Position.X - Tile.Width / 2 - body.Width / 2, SafeArray(objectTileGrid, atGridX + rightTile, atGridY).Body.Position.Y);
                }
                else if (upTile < downTile && upTile < leftTile && upTile < rightTile || upTile == rightTile && upTile < downTile || upTile == leftTile && upTile < downTile)
                {
                    direction = Direction.UP;
                    if (snapBody)
                    {
                        body.Rotation = MathHelper.ToRadians(180);
                    }
                    // Below the ceiling tile by half a tile plus half the body height, keeping the
                    // tile's X.
                    place = new Vector2(SafeArray(objectTileGrid, atGridX , atGridY - upTile).Body.Position.X, SafeArray(objectTileGrid, atGridX, atGridY - upTile).Body.Position.Y + Tile.Height / 2 + body.Height / 2);
                }
                else if (downTile < upTile && downTile < leftTile && downTile < rightTile || downTile == rightTile && downTile < upTile || downTile == leftTile && downTile < upTile)
                {
                    direction = Direction.DOWN;
                    // Unlike the other three cases, the floor case neither flips the body nor
                    // changes its rotation.
                    place = new Vector2(SafeArray(objectTileGrid, atGridX, atGridY + downTile).Body.Position.X, SafeArray(objectTileGrid, atGridX, atGridY + downTile).Body.Position.Y - Tile.Height / 2 - body.Height / 2);
                }
               
            if (snapBody)
            {
                body.MoveToVector2(place);
            }
            return direction;
        }

        /// <summary>
        /// Counts cells from the body's cell to the first solid cell in each direction. The body's
        /// own cell is counted, so a body inside a solid cell gets 0. The body's cell must lie
        /// inside the grid because the scans index collisionGrid directly.
        /// </summary>
        public List<int> NearestTiles(CollisionBody body)
        {
            List<int> distanceList = new List<int>();
            int atGridX = (int)body.Position.X / Tile.Width;
            int atGridY = (int)body.Position.Y / Tile.Height;

            //Up
            int upTile = 0;
            // The loop condition stays true while y falls, so the scan ends only at a solid cell
            // or when y drops below 0. Example: a body in row 5 with a solid cell at row 2 counts
            // rows 5, 4 and 3, giving 3.
            for (int y = atGridY; y < collisionGrid.GetLength(1); y--)
            {
                if (y < 0 || collisionGrid[atGridX, y] == 1)
                {
                    break;
                }
                upTile++;
            }
            distanceList.Add(upTile);

            //Right
            int rightTile = 0;
            // The right and down scans end at a solid cell or at the far edge, where the count
            // equals the number of cells from the body's cell to that edge.
            for (int x = atGridX; x < collisionGrid.GetLength(0); x++)
            {
                if (collisionGrid[x, atGridY] == 1)
                {
                    break;
                }
                rightTile++;
            }
            distanceList.Add(rightTile);
            
            //Down
            int downTile = 0;
            for (int y = atGridY; y < collisionGrid.GetLength(1); y ++)
            {
                if (collisionGrid[atGridX,y] == 1) {
                    break;
                }
                downTile ++;
            }
            distanceList.Add(downTile);

            //Left
            int leftTile = 0;
            // Like the up scan, this ends only at a solid cell or when x drops below 0.
            for (int x = atGridX; x < collisionGrid.GetLength(0); x -- )
            {
                if (x < 0 || collisionGrid[x, atGridY] == 1)
                {
                    break;
                }
                leftTile ++;
            }
            distanceList.Add(leftTile);
            // The list order is up, right, down, left; callers index it with (int)Direction
            // values, so those casts must give 0 to 3 in that order.
            return distanceList;
        }

        /// <summary>
        /// Walks the whole grid regardless of the visible window; only actors that are
        /// ResetsOnDeath are touched.
        /// </summary>
        public void ResetTiles() //Resets tiles that were affected on the player death (eg. coins, and keys and doors)
        {
            foreach(ObjectTile objTile in objectTileGrid)
            {
                if (objTile != null)
                {
                    if (objTile.LinkedActor is ResetsOnDeath)
                    {
                        (objTile.LinkedActor as ResetsOnDeath).Reset();
                    }
                }
            }
        }

        /// <summary>
        /// Walks the whole grid. A dead enemy gets its Defeated flag set, and every IsDefeatable
        /// actor has Defeated() called on each pass, whether dead or not.
        /// </summary>
        public void ClearDefeatedEnemyTiles() //Checks if an enemy has been killed, and if so, marks it as defeated
        {
            foreach (ObjectTile objTile in objectTileGrid)
            {
                if (objTile != null)
                {
                    if (objTile.LinkedActor is BaseEnemyActor)
                    {
                        if ((objTile.LinkedActor as BaseEnemyActor).Dead)
                        {
                            (objTile.LinkedActor as BaseEnemyActor).Defeated = true;
                        }
                    }

                    if (objTile.LinkedActor is IsDefeatable)
                    {
                        (objTile.LinkedActor as IsDefeatable).Defeated();
                    }
                }
                
            }
        }

        /// <summary>
        /// Shout() is called once per receiving tile, not once in total. The calling actor's own
        /// tile is not excluded if it is in the grid.
        /// </summary>
        public void GlobalShout(BaseActor actor)
        {
            foreach (ObjectTile objTile in objectTileGrid)
            {
                if (objTile != null)
                {
                    if (objTile.LinkedActor.Flag_ReceivesShouts)
                    {
                        objTile.LinkedActor.ReceiveShout(actor.Shout());
                    }

                }
            }
        }

        /// <summary>
        /// Checks only the cell directly above the body's cell, without clamping, so the body must
        /// not be on the top row or outside the grid.
        /// </summary>
        public bool TileAbove(CollisionBody body)
        {
            Vector2 loc = GetPositionInGrid(body.Position);
            if (collisionGrid[(int)loc.X, (int)loc.Y - 1] == 1)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same check one row down; the body must not be on the bottom row.
        /// </summary>
        public bool TileBelow(CollisionBody body)
        {
            Vector2 loc = GetPositionInGrid(body.Position);
            if (collisionGrid[(int)loc.X, (int)loc.Y + 1] == 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// All four scans run even though only one result is used; any direction value other than
        /// the four gives -1.
        /// </summary>
        public int NearestTileAndDistance(CollisionBody body, Direction direction)
        {
            List<int> distance = NearestTiles(body);
            if (direction == Direction.UP)
            {
                return distance[(int)Direction.UP];
            }
            else if (direction == Direction.RIGHT)
            {
                return distance[(int)Direction.RIGHT];
            }
            else if (direction == Direction.DOWN)
            {
                return distance[(int)Direction.DOWN];
            }
            else if (direction == Direction.LEFT)
            {
                return distance[(int)Direction.LEFT];
            }
            return -1;
        }
    }
}

/*
 * Turns an Ogmo tile into the position, texture, source rectangle and centre origin needed to draw
 * it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using OgmoXNA;
using OgmoXNA.Layers;

namespace ProjectCrimsonNinja
{
    class DrawingTile
    {
        public Vector2 position;
        public Texture2D texture;
        public Rectangle rectangle;
        public Vector2 drawingOrigin;

        
        public DrawingTile(OgmoTile tile)
        {
            position = tile.Position;
            OgmoTileset tileset = tile.Tileset;
            texture = tileset.Texture;
            rectangle = new Rectangle(tile.TextureOffset.X, tile.TextureOffset.Y, tileset.TileWidth, tileset.TileHeight); 

            int gridXAmount = rectangle.X / Tile.Width;
            int gridYAmount = rectangle.Y / Tile.Height;

            // The source offset skips one pixel before the first cell plus two pixels for each
            // cell before it. A tile two cells in gets gridXAmount 2 and moves 5 pixels right.
            int xtoadd = gridXAmount * 2 + 1;
            int ytoadd = gridYAmount * 2 + 1;

            rectangle = new Rectangle(rectangle.X + xtoadd, rectangle.Y + ytoadd, rectangle.Width, rectangle.Height);

            drawingOrigin = new Vector2(tileset.TileWidth / 2, tileset.TileHeight / 2);
        }

    }
}

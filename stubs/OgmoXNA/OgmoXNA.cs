// Replacement for the OgmoXNA library (not served by any registry): the level types the game
// reads, and the content reader for levels built by stubs/OgmoXNA.Pipeline. A level file is XML:
// level values are attributes of the root; each child is a layer, a grid layer when it holds rows
// of 0/1 text, a tile layer when it names a tileset (rows of tile indices, '.' for none), and an
// object layer otherwise (one element an object: x, y, its values as attributes, node children).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using OgmoXNA.Layers;
using OgmoXNA.Values;

namespace OgmoXNA
{
    public abstract class OgmoLayer
    {
        public string Name;
    }

    public abstract class OgmoValue
    {
        public string Name;

        /// <summary>A value is a bool when it reads True or False, an int when it parses as one, else a string.</summary>
        public static OgmoValue Parse(string name, string text)
        {
            bool flag;
            int number;
            if (bool.TryParse(text, out flag))
                return new OgmoBooleanValue { Name = name, Value = flag };
            if (int.TryParse(text, out number))
                return new OgmoIntegerValue { Name = name, Value = number };
            return new OgmoStringValue { Name = name, Value = text };
        }

        public static T Find<T>(IEnumerable<OgmoValue> values, string name) where T : OgmoValue
        {
            return values.OfType<T>().FirstOrDefault(v => v.Name == name);
        }
    }

    public class OgmoLevel
    {
        public List<OgmoLayer> Layers = new List<OgmoLayer>();
        public List<OgmoValue> Values = new List<OgmoValue>();

        /// <summary>Null when no layer of that name and type exists.</summary>
        public T GetLayer<T>(string name) where T : OgmoLayer
        {
            return Layers.OfType<T>().FirstOrDefault(l => l.Name == name);
        }

        /// <summary>Null when no value of that name and type exists.</summary>
        public T GetValue<T>(string name) where T : OgmoValue
        {
            return OgmoValue.Find<T>(Values, name);
        }
    }

    public class OgmoNode
    {
        public Vector2 Position;
    }

    public class OgmoObject
    {
        public string Name;
        public Vector2 Position;
        public OgmoNode[] Nodes;
        public List<OgmoValue> Values = new List<OgmoValue>();

        public T GetValue<T>(string name) where T : OgmoValue
        {
            return OgmoValue.Find<T>(Values, name);
        }
    }

    public class OgmoTileset
    {
        public Texture2D Texture;
        public int TileWidth;
        public int TileHeight;
    }

    public class OgmoTile
    {
        public Vector2 Position;
        public OgmoTileset Tileset;
        /// <summary>The tile's cell in the tileset, in pixels on a plain TileWidth by TileHeight grid.</summary>
        public Point TextureOffset;
    }

    public class OgmoLevelReader : ContentTypeReader<OgmoLevel>
    {
        const string TileIndices = "0123456789abcdefghijklmnopqrstuvwxyz";

        protected override OgmoLevel Read(ContentReader input, OgmoLevel existingInstance)
        {
            XElement root = XElement.Parse(input.ReadString());
            OgmoLevel level = new OgmoLevel();
            foreach (XAttribute attribute in root.Attributes())
                level.Values.Add(OgmoValue.Parse(attribute.Name.LocalName, attribute.Value));
            foreach (XElement element in root.Elements())
                level.Layers.Add(ReadLayer(element, input.ContentManager));
            return level;
        }

        static OgmoLayer ReadLayer(XElement element, ContentManager content)
        {
            string name = element.Name.LocalName;
            if (element.Attribute("tileset") != null)
            {
                OgmoTileset tileset = new OgmoTileset
                {
                    Texture = content.Load<Texture2D>(element.Attribute("tileset").Value),
                    TileWidth = (int)element.Attribute("tileWidth"),
                    TileHeight = (int)element.Attribute("tileHeight")
                };
                // The tileset image has a 1 px border round each cell.
                int columns = tileset.Texture.Width / (tileset.TileWidth + 2);
                List<OgmoTile> tiles = new List<OgmoTile>();
                string[] rows = Rows(element);
                for (int y = 0; y < rows.Length; y++)
                {
                    for (int x = 0; x < rows[y].Length; x++)
                    {
                        int index = TileIndices.IndexOf(rows[y][x]);
                        if (index < 0)
                            continue;
                        tiles.Add(new OgmoTile
                        {
                            Position = new Vector2(x * tileset.TileWidth, y * tileset.TileHeight),
                            Tileset = tileset,
                            TextureOffset = new Point(index % columns * tileset.TileWidth, index / columns * tileset.TileHeight)
                        });
                    }
                }
                return new OgmoTileLayer { Name = name, Tiles = tiles.ToArray() };
            }
            if (!element.HasElements && element.Value.Trim().Length > 0)
            {
                string[] rows = Rows(element);
                int[,] data = new int[rows[0].Length, rows.Length];
                for (int y = 0; y < rows.Length; y++)
                    for (int x = 0; x < rows[y].Length; x++)
                        data[x, y] = rows[y][x] - '0';
                return new OgmoGridLayer { Name = name, RawData = data };
            }
            return new OgmoObjectLayer
            {
                Name = name,
                Objects = element.Elements().Select(e => new OgmoObject
                {
                    Name = e.Name.LocalName,
                    Position = ReadPosition(e),
                    Nodes = e.Elements("node").Select(n => new OgmoNode { Position = ReadPosition(n) }).ToArray(),
                    Values = e.Attributes().Where(a => a.Name != "x" && a.Name != "y").Select(a => OgmoValue.Parse(a.Name.LocalName, a.Value)).ToList()
                }).ToArray()
            };
        }

        static Vector2 ReadPosition(XElement element)
        {
            return new Vector2((int)element.Attribute("x"), (int)element.Attribute("y"));
        }

        static string[] Rows(XElement element)
        {
            return element.Value.Split('\n').Select(r => r.Trim()).Where(r => r.Length > 0).ToArray();
        }
    }
}

namespace OgmoXNA.Layers
{
    public class OgmoGridLayer : OgmoLayer
    {
        /// <summary>Indexed [column, row].</summary>
        public int[,] RawData;
    }

    public class OgmoObjectLayer : OgmoLayer
    {
        public OgmoObject[] Objects;
    }

    public class OgmoTileLayer : OgmoLayer
    {
        public OgmoTile[] Tiles;
    }
}

namespace OgmoXNA.Values
{
    public class OgmoIntegerValue : OgmoValue
    {
        public int Value;
    }

    public class OgmoBooleanValue : OgmoValue
    {
        public bool Value;
    }

    public class OgmoStringValue : OgmoValue
    {
        public string Value;
    }
}

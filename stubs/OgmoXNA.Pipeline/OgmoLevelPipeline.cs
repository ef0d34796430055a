// Content pipeline half of the OgmoXNA replacement: imports a level file (.oel, the XML form that
// OgmoXNA.OgmoLevelReader reads) and writes it into the .xnb for that reader.
using System.Xml.Linq;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace OgmoXNA.Pipeline
{
    public class OgmoLevelFile
    {
        public string Xml;
    }

    [ContentImporter(".oel", DisplayName = "Ogmo Level Importer", DefaultProcessor = "PassThroughProcessor")]
    public class OgmoLevelImporter : ContentImporter<OgmoLevelFile>
    {
        public override OgmoLevelFile Import(string filename, ContentImporterContext context)
        {
            // Parsing here makes a malformed level fail the build rather than the game.
            return new OgmoLevelFile { Xml = XDocument.Load(filename).Root.ToString(SaveOptions.DisableFormatting) };
        }
    }

    [ContentTypeWriter]
    public class OgmoLevelWriter : ContentTypeWriter<OgmoLevelFile>
    {
        protected override void Write(ContentWriter output, OgmoLevelFile value)
        {
            output.Write(value.Xml);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "OgmoXNA.OgmoLevelReader, OgmoXNA";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "OgmoXNA.OgmoLevel, OgmoXNA";
        }
    }
}

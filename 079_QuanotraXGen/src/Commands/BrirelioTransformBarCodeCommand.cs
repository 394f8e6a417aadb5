using System.Drawing.Imaging;
using System.Runtime.ExceptionServices;

namespace Quanotra.XGen.Commands
{
    public class BrirelioTransformBarCodeCommand : BaseCommand
    {
        public override void Execute(ScriptParser parser, ScriptSourceLine line)
        {
            if (parser.IsExecutionDisabled)
            {
                return;
            }

            var xml  = parser.DataProvider.EvalExpression(Arguments[1]).TextValue;
            var fmt  = Arguments[2];
            var file = parser.DataProvider.EvalExpression(Arguments[3]).TextValue;
            var id   = parser.DataProvider.EvalExpression(Arguments[4]).TextValue;

            // The first pass uses full data; if it compresses past 1100 bytes, one retry is made
            // with reduced data.
            var reduced = false;

            while (true)
            {
                var json       = Quanotra.Brirelio.TaxAccountingTransformer.Transform(xml, id, reduced);
                var bytes      = Quanotra.Brirelio.TaxAccountingTransformer.Compress(json);

                // 1100 bytes is the largest payload that is turned into a bar code image.
                if (bytes.Length <= 1100)
                {
                    var bitmap = Quanotra.Brirelio.TaxAccountingTransformer.GetBarCodeBitmap(bytes);

                    // The pattern allows only bmp, png or gif, so one of these cases always
                    // matches.
                    switch (fmt)
                    {
                        case "bmp": bitmap.Save(file, ImageFormat.Bmp); break;
                        case "png": bitmap.Save(file, ImageFormat.Png); break;
                        case "gif": bitmap.Save(file, ImageFormat.Gif); break;
                    }
                    break;
                }

                if (reduced)
                {
                    // Still too large after the reduced pass, so the loop ends with an exception
                    // instead of repeating.
                    throw new System.ArgumentException($"Too much data for bar code : {bytes.Length} bytes");
                }

                reduced = true;
            }
        }


        protected override string GetRegexSource()
        {
            return "brirelio transform " + BrirelioTransformBarCodeCommand.TokenOrString + " to (bmp|png|gif) bar code " + BrirelioTransformBarCodeCommand.TokenOrString + " for person " + BrirelioTransformBarCodeCommand.TokenOrString + "\\s*$";
        }
    }
}

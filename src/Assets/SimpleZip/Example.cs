using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.SimpleZip
{
    /// <summary>
    /// Demo that compresses a sentence, decompresses it again and shows all three strings.
    /// </summary>
    public class Example : MonoBehaviour
    {
        public Text Text;

        public void Start()
        {
            // Any failure is shown in the Text field instead of the result.
            try
            {
                //Plain text to be compressed
                var text = "El perro de San Roque no tiene rabo porque Ramón Rodríguez se lo ha robado.";
                // Repeating the sentence five times gives the compressor redundancy to work with;
                // the accented letters check the text round trip.
                text = text + text + text + text + text;

                //Compress the text
                var compressed = Zip.CompressToString(text);

                //Decompress back to the original text
                var returnValue = Zip.Decompress(compressed);

                //Display the original text, the zip buffer, and the restored text
                Text.text = string.Format("Plain text: {0}\n\nCompressed: {1}\n\nDecompressed: {2}", text, compressed, returnValue);
            }
            catch (Exception ex) { Text.text = ex.ToString(); }
        }
    }
}

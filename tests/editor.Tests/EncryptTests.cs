/*
 * Checks that an Encrypt instance decrypts what it encrypted, keeps its key across encryptions,
 * and that a fresh instance, lacking that key, gives empty text. Each fact makes its own
 * instances, so no state passes between facts.
 */
using Xunit;

namespace editor.Tests
{
    /// <summary>
    /// The Encrypt calls that saving and opening an encrypted diagram rest on.
    /// </summary>
    public class EncryptTests
    {
        /// <summary>
        /// Multi-line XML with Cyrillic text, so a round trip must keep newlines and non-ASCII
        /// characters.
        /// </summary>
        const string Diagram = "<library>\n  <TextBlockRect>\n    <ParentTextMy>Спрос и цена</ParentTextMy>\n  </TextBlockRect>\n</library>";

        [Fact]
        public void EncryptedDiagramDecryptsWithTheSameKey()
        {
            Encrypt encrypt = new Encrypt();

            string encrypted = encrypt.EncryptStringMain(Diagram);

            Assert.NotEqual(Diagram, encrypted);
            Assert.Equal(Diagram, encrypt.DecryptString(encrypted));
        }

        [Fact]
        public void SecondEncryptionReusesTheKey()
        {
            Encrypt encrypt = new Encrypt();
            string first = encrypt.EncryptStringMain(Diagram);

            string second = encrypt.EncryptStringMain("Риск");

            // The first text still decrypts after a second encryption, so that call did not
            // replace the key.
            Assert.Equal(Diagram, encrypt.DecryptString(first));
            Assert.Equal("Риск", encrypt.DecryptString(second));
        }

        [Fact]
        public void DecryptWithoutKeyGivesEmptyText()
        {
            string encrypted = new Encrypt().EncryptStringMain(Diagram);

            Assert.Equal("", new Encrypt().DecryptString(encrypted));
        }
    }
}

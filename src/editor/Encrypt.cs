/*
 * Encrypts and decrypts strings with one AES instance and keeps its key and IV as Base64 strings,
 * which can be saved to or loaded from a .key file through file dialogs. The constructor generates
 * a random key and IV. The first EncryptStringMain call with no key loaded adopts them. Later
 * calls, and calls after Load_Dlg(true), push the stored Base64 key and IV back into the AES
 * instance. Ciphertext is Base64 of the AES output for the string's UTF-16 bytes, and
 * DecryptString works only once Key is set.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Windows;
using System.Windows.Forms;

using System.Windows.Controls;

namespace editor
{
    class Encrypt
    {
        /// <summary>
        /// Base64 strings; null until the first EncryptStringMain call or a key file load.
        /// </summary>
        private string Key;       
        private string IV;
        private string text;

        /// <summary>
        /// AesCryptoServiceProvider defaults to CBC mode with PKCS7 padding, so decryption needs
        /// the same IV that encryption used.
        /// </summary>
        AesCryptoServiceProvider aesCSP = new AesCryptoServiceProvider();

        public Encrypt()
        {
           
            aesCSP.GenerateKey();
            aesCSP.GenerateIV();
          
        }

        /// <summary>
        /// With isKey true it writes Key, then IV, on two lines; otherwise it writes text. Before
        /// any encryption or load, Key is null and the lines are empty.
        /// </summary>
        public void Save_Dlg(bool isKey)
        {
            StreamWriter writer;
            SaveFileDialog FD = new SaveFileDialog();
            FD.Filter = "key files (*.key)|*.key";
            FD.RestoreDirectory = true;          
            if (FD.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Any exception while writing is shown in a message box; cancelling the dialog
                // writes nothing.
                try
                {
                    using (writer = new StreamWriter(FD.FileName))
                    {
                        if (isKey)
                        {
                            writer.WriteLine(this.Key);
                            writer.WriteLine(this.IV);
                        }
                        else
                        {                      
                            writer.Write(text);
                        }
                    }


                }
                catch (Exception e)
                {
                    System.Windows.Forms.MessageBox.Show("Error: Could not read file from disk. Original error: " + e.Message);

                }
            }

        }

        public void Load_Dlg(bool isKey)
        {

            StreamReader reader;
            OpenFileDialog FD = new OpenFileDialog();
            FD.Filter = "key files (*.key)|*.key";
            FD.RestoreDirectory = true;

            if (FD.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // Read with code page 1251; Base64 key lines are plain ASCII, so the code page
                    // does not change them.
                    using (reader = new StreamReader(FD.FileName, System.Text.Encoding.GetEncoding(1251)))
                    {
                        if (isKey)
                        {
                            // Key and IV are the first two lines; a line that is missing comes
                            // back null.
                            Key = reader.ReadLine();
                            IV = reader.ReadLine();
                        }
                        else
                        {
                            text = reader.ReadToEnd();                       
                        }
                    }
                }
                catch(Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show("Битый файл" + ex.Message);
                }


         } 
        }

        public static byte[] EncryptString(SymmetricAlgorithm symAlg, string inString)
        {
            // The UTF-16 bytes are padded to whole 16-byte blocks: "abc" is 6 bytes and becomes
            // 16, while an 8-character string is exactly 16 bytes, gains a full padding block and
            // gives 32.
            byte[] inBlock = System.Text.Encoding.Unicode.GetBytes(inString);
            ICryptoTransform xfrm = symAlg.CreateEncryptor();
            byte[] outBlock = xfrm.TransformFinalBlock(inBlock, 0, inBlock.Length);
            return outBlock;
        }
        public string EncryptStringMain(string encryptStringdata)
        {          

            // With no key yet, the randomly generated key and IV are adopted and stored as Base64;
            // otherwise the stored strings overwrite the AES instance, so a loaded key file takes
            // effect here. Bad Base64 throws FormatException to the caller.
            if (this.Key == null)
            {

                Key = Convert.ToBase64String(aesCSP.Key);
                IV = Convert.ToBase64String(aesCSP.IV);
               
            }
            else
            {
                aesCSP.Key = Convert.FromBase64String(Key);
                aesCSP.IV = Convert.FromBase64String(IV);               
            }

            byte[] data = EncryptString(aesCSP, encryptStringdata);

            return Convert.ToBase64String(data);

        }
        //Encrypt END

        // Decrypt
        public static string DecryptBytes(SymmetricAlgorithm symAlg, byte[] inBytes)
        {
            ICryptoTransform xfrm = symAlg.CreateDecryptor();
            byte[] outBlock = xfrm.TransformFinalBlock(inBytes, 0, inBytes.Length);
           
            return System.Text.Encoding.Unicode.GetString(outBlock);
        }

        public string  DecryptString(string dataTextEncrypt)
        {
            string res="";

            // With no key, nothing is decrypted and an empty string is returned, the same result
            // as an empty plaintext.
            if (!string.IsNullOrEmpty(Key))
            {

                aesCSP.Key = Convert.FromBase64String(Key);
                aesCSP.IV = Convert.FromBase64String(IV);
                res = DecryptBytes(aesCSP, Convert.FromBase64String(dataTextEncrypt));

            }
            return res;

        }   

    }
}

/*
 * Turns a string dictionary into a Base64 string and back. Pack joins the entries as key-tab-value
 * lines and adds the text's MD5 hash to each UTF-8 byte. It then puts that hash in front and
 * DES-encrypts everything in CBC mode, with GameState.padding as both key and IV. Unpack reverses
 * these steps and returns null if too few bytes decrypt or the hash no longer matches the restored
 * data. Both methods share one MD5 instance.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

public class Packer
{
    private MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

    public string Pack(Dictionary<string,string> state)
    {
        StringBuilder builder = new StringBuilder();
        foreach (string key in state.Keys)
        {
            string val;
            if (state.TryGetValue(key,out val)) {
                // The newline goes only between entries, so an empty dictionary packs an empty
                // text.
                if (builder.Length > 0) builder.Append('\n');
                builder.Append(key).Append('\t').Append(val);
            }
        }
        byte[] data = Encoding.UTF8.GetBytes(builder.ToString());
        byte[] hash = md5.ComputeHash(data);
        for (int i = 0; i < data.Length; i++) {
            // Byte addition wraps modulo 256, e.g. 250 plus a hash byte of 10 gives 4, and
            // Unpack's subtraction turns it back into 250.
            data[i] += hash[i % 16];
        }

        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        des.Mode = CipherMode.CBC;
        des.Padding = PaddingMode.PKCS7;
        des.Key = GameState.padding;
        des.IV = GameState.padding;

        using (MemoryStream stream = new MemoryStream())
        {
            using (CryptoStream crypto = new CryptoStream(stream,des.CreateEncryptor(),CryptoStreamMode.Write))
            {
                // The hash is written first so Unpack can read it back as the first 16 decrypted
                // bytes.
                crypto.Write(hash,0,16);
                crypto.Write(data,0,data.Length);
                crypto.FlushFinalBlock();
                // The array is complete here because FlushFinalBlock has already written the
                // padded last block.
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }

    public Dictionary<string,string> Unpack(string str)
    {
        // Input that is not valid Base64 throws here, before any hash check.
        byte[] encdata = Convert.FromBase64String(str);
        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        des.Mode = CipherMode.CBC;
        des.Padding = PaddingMode.PKCS7;
        des.Key = GameState.padding;
        des.IV = GameState.padding;

        using (MemoryStream stream = new MemoryStream(encdata))
        {
            using (CryptoStream crypto = new CryptoStream(stream,des.CreateDecryptor(),CryptoStreamMode.Read))
            {
                byte[] hash = new byte[16];
                int got = 0, n;
                while (got < 16 && (n = crypto.Read(hash,got,16 - got)) > 0) got += n;
                if (got != 16) return null;
                List<byte> list = new List<byte>();
                int num;
                while ((num = crypto.ReadByte()) != -1) {
                    list.Add((byte)num);
                }
                byte[] data = list.ToArray();
                for (int i = 0; i < data.Length; i++) {
                    data[i] = (byte)(data[i] - hash[i % 16]);
                }
                byte[] check = md5.ComputeHash(data);
                for (int i = 0; i < 16; i++) {
                    if (check[i] != hash[i]) return null;
                }

                string[] lines = Encoding.UTF8.GetString(data).Split('\n');
                Dictionary<string,string> dict = new Dictionary<string,string>();
                for (int i = 0; i < lines.Length; i++)
                {
                    string[] fields = lines[i].Split('\t');
                    // Lines without a tab are skipped, and any text after a second tab is dropped.
                    if (fields.Length < 2) continue;
                    // Add throws on a repeated key.
                    dict.Add(fields[0],fields[1]);
                }
                return dict;
            }
        }
    }
}

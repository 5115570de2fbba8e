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
                if (builder.Length > 0) builder.Append('\n');
                builder.Append(key).Append('\t').Append(val);
            }
        }
        byte[] array1 = Encoding.UTF8.GetBytes(builder.ToString());
        byte[] array2 = md5.ComputeHash(array1);
        for (int i = 0; i < array1.Length; i++) {
            array1[i] += array2[i % 16];
        }

        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        des.Mode = CipherMode.CBC;
        des.Padding = PaddingMode.PKCS7;
        des.Key = GameState.padding;
        des.IV = GameState.padding;

        using (MemoryStream stream1 = new MemoryStream())
        {
            using (CryptoStream stream2 = new CryptoStream(stream1,des.CreateEncryptor(),CryptoStreamMode.Write))
            {
                stream2.Write(array2,0,16);
                stream2.Write(array1,0,array1.Length);
                stream2.FlushFinalBlock();
                return Convert.ToBase64String(stream1.ToArray());
            }
        }
    }

    public Dictionary<string,string> Unpack(string str)
    {
        byte[] encdata = Convert.FromBase64String(str);
        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        des.Mode = CipherMode.CBC;
        des.Padding = PaddingMode.PKCS7;
        des.Key = GameState.padding;
        des.IV = GameState.padding;

        using (MemoryStream stream = new MemoryStream(encdata))
        {
            using (CryptoStream stream2 = new CryptoStream(stream,des.CreateDecryptor(),CryptoStreamMode.Read))
            {
                byte[] array1 = new byte[16];
                int got = 0, n;
                while (got < 16 && (n = stream2.Read(array1,got,16 - got)) > 0) got += n;
                if (got != 16) return null;
                List<byte> list = new List<byte>();
                int num;
                while ((num = stream2.ReadByte()) != -1) {
                    list.Add((byte)num);
                }
                byte[] array2 = list.ToArray();
                for (int i = 0; i < array2.Length; i++) {
                    array2[i] = (byte)(array2[i] - array1[i % 16]);
                }
                byte[] array3 = md5.ComputeHash(array2);
                for (int i = 0; i < 16; i++) {
                    if (array3[i] != array1[i]) return null;
                }

                string[] lines = Encoding.UTF8.GetString(array2).Split('\n');
                Dictionary<string,string> dict = new Dictionary<string,string>();
                for (int i = 0; i < lines.Length; i++)
                {
                    string[] fields = lines[i].Split('\t');
                    if (fields.Length < 2) continue;
                    dict.Add(fields[0],fields[1]);
                }
                return dict;
            }
        }
    }
}

/*
 * Implements IFwStaticMethods mostly as thin forwards to framework utilities: string helpers, user
 * messages and dialogs, file reading, number formatting, expression parsing and the
 * console-application step hooks. Enum and argument-wrapper types from the framework API are
 * converted to framework types through EnumConverters and ClassConverters before each call. Parse
 * returns the MathExpr tree wrapped by NodeAdapter.MakeNode. FormatCsv is the one method with
 * logic of its own: it either joins its arguments with commas or, for one exact argument shape,
 * encodes or decodes a string with AesWrapper, using a key and IV taken from a 48-byte header.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Agilent.Infiniium.AppFW.Remote;
using Agilent.N5467A.FrameworkApi;
using Agilent.N5467A.FrameworkApi.Framework;
using Agilent.N5467A.FwAdapter1.Classes;
using Agilent.N5467A.FwAdapter1.Singletons;
using Agilent.N5467A.FwAdapter1.Steps;
using AgtAppUtilClass;
using AgtAppUtilClass.Utilities;
using MathExpr;
using TestStepLib;
using TestStepLib.Steps;
using Utils = AgtAppUtilClass.Utils;



namespace Agilent.N5467A.FwAdapter1
{
  [Serializable]
  public class StaticMethodAdapters : IFwStaticMethods
  {
    public string TrimStart(string text, string prefix)
    {
      return StringUtils.TrimStart(text, prefix);
    }

    public string TrimEnd(string text, string suffix)
    {
      return StringUtils.TrimEnd(text, suffix);
    }

    public string MessageTypeToString(EMsgType msgType)
    {
      Agilent.Infiniium.AppFW.Basics.EMsgType fwMsgType = EnumConverters.ToFwType(msgType);
      return UserMsg.ToString(fwMsgType);
    }

    public MessageBoxIcon MessageTypeToIcon(EMsgType msgType)
    {
      Agilent.Infiniium.AppFW.Basics.EMsgType fwMsgType = EnumConverters.ToFwType(msgType);
      return UserMsg.ToIcon(fwMsgType);
    }

    public List<string> ReadFileIntoList(string fullPath)
    {
      return FileUtils.ReadFileIntoList(fullPath);
    }

    public void Tell(string message, EMsgType msgType)
    {
      UserMsg.Tell(message, EnumConverters.ToFwType(msgType));
    }

    public DialogResult Ask(string message, string caption, MessageBoxButtons mbb, MessageBoxDefaultButton mbdb)
    {
      return UserMsg.Ask(message, caption, mbb, mbdb);
    }

    public DialogResult Ask(MessageEventArgsWrapper argsWrapper)
    {
      return UserMsg.Ask(ClassConverters.ToFwType(argsWrapper));
    }

    public string AskForData(AskForDataArgsWrapper argsWrapper)
    {
      return UserMsg.AskForData(ClassConverters.ToFwType(argsWrapper));
    }

    public double AskForDouble(AskForDataArgsWrapper argsWrapper)
    {
      // Only Message and Caption from the converted arguments are passed on, and AskForLong below
      // does the same.
      AskForDataArgs args = ClassConverters.ToFwType(argsWrapper);
      return UserMsg.AskForDouble(args.Message, args.Caption);
    }

    public long AskForLong(AskForDataArgsWrapper argsWrapper)
    {
      AskForDataArgs args = ClassConverters.ToFwType(argsWrapper);
      return UserMsg.AskForLong(args.Message, args.Caption);
    }

    public List<string> ParseMessageBoxButtonNames(string messageBoxButtons)
    {
      return StringUtils.ParseMessageBoxButtonNames(messageBoxButtons);
    }

    public string FormatSci(double num, int NumSigFigs)
    {
      return Utils.FormatSci(num, NumSigFigs);
    }

    public IFwNode Parse(string expression, bool forUda)
    {
      // Uses the evaluator's shared parser field. A root of a type that MakeNode does not handle
      // comes back as null.
      Node realNode = Evaluator.mParser.Parse(expression, forUda);
      return NodeAdapter.MakeNode(realNode);
    }

    public void SetUserMsgUdaFlag()
    {
      UserMsg.SetUdaFlag();
    }

    public void CheckHandleOrphanedConsoleApps(string logFilePath)
    {
      UdaConsoleApplicationStep.CheckHandleOrphanedConsoleApps(logFilePath);
    }

    public void UdaConsoleAppStepOnAppStartup()
    {
      UdaConsoleApplicationStep.OnAppStartup();
    }

    public void UdaConsoleAppStepOnAppExit()
    {
      UdaConsoleApplicationStep.OnAppExit();
    }

    public string MakeLimitSummary(LimitsType type, string min, string max)
    {
      return ComplianceLimits.MakeLimitSummary(EnumConverters.ToFwType(type), min, max);
    }

    public string FormatCsv(object[] parms)
    {
      bool flag;
      // The cipher path needs this exact shape: parms[0] parses as a bool (true encodes, false
      // decodes), parms[1] and parms[3] are empty, parms[2] is a 48-byte array, and parms[4] is
      // non-empty text. When encoding, parms[5] holds a customer string. Any other shape falls
      // through to mFormat. An empty array, or a null entry whose ToString is reached, throws.
      bool isFlag = bool.TryParse(parms[0].ToString(), out flag);
      if (!isFlag)
      {
        return (mFormat(parms));
      }

      // For example, six entries starting with "true" take the encode path, and five entries
      // starting with "false" take the decode path. Six entries with "false" are simply
      // comma-joined.
      int numParms = flag ? 6 : 5;
      if (parms.Length != numParms)
      {
        return (mFormat(parms));
      }

      if (!string.IsNullOrEmpty(parms[1].ToString()))
      {
        return (mFormat(parms));
      }

      byte[] headerBytes = parms[2] as byte[];
      if (headerBytes == null)
      {
        return (mFormat(parms));
      }

      if (headerBytes.Length != 48)
      {
        return (mFormat(parms));
      }

      if (!string.IsNullOrEmpty(parms[3].ToString()))
      {
        return (mFormat(parms));
      }

      string encryptionString = parms[4].ToString();
      if (string.IsNullOrEmpty(encryptionString))
      {
        return (mFormat(parms));
      }

      string customerString = string.Empty;
      if (flag)
      {
        customerString = parms[5].ToString();
      }

      // Key (32 bytes) and IV (16 bytes) are both filled from positions in the header. Both arrays
      // are cleared before the method returns a value.
      byte[] Key = new byte[32];
      Key[0] = headerBytes[5];
      Key[1] = headerBytes[34];
      Key[2] = headerBytes[47];
      Key[3] = headerBytes[28];
      Key[4] = headerBytes[15];
      Key[5] = headerBytes[0];
      Key[6] = headerBytes[36];
      Key[7] = headerBytes[21];
      Key[8] = headerBytes[8];
      Key[9] = headerBytes[19];
      Key[10] = headerBytes[41];
      Key[11] = headerBytes[29];
      Key[12] = headerBytes[7];
      Key[13] = headerBytes[24];
      Key[14] = headerBytes[32];
      Key[15] = headerBytes[43];
      Key[16] = headerBytes[10];
      Key[17] = headerBytes[3];
      Key[18] = headerBytes[25];
      Key[18] = headerBytes[45];
      Key[20] = headerBytes[27];
      Key[21] = headerBytes[35];
      Key[22] = headerBytes[42];
      Key[23] = headerBytes[4];
      Key[24] = headerBytes[37];
      Key[25] = headerBytes[16];
      Key[26] = headerBytes[23];
      Key[27] = headerBytes[13];
      Key[28] = headerBytes[40];
      Key[29] = headerBytes[38];
      Key[30] = headerBytes[12];
      Key[31] = headerBytes[6];

      byte[] IV = new byte[16];
      IV[0] = headerBytes[9];
      IV[1] = headerBytes[44];
      IV[2] = headerBytes[20];
      IV[3] = headerBytes[14];
      IV[4] = headerBytes[1];
      IV[5] = headerBytes[39];
      IV[6] = headerBytes[46];
      IV[7] = headerBytes[30];
      IV[8] = headerBytes[17];
      IV[9] = headerBytes[26];
      IV[10] = headerBytes[11];
      IV[11] = headerBytes[18];
      IV[12] = headerBytes[33];
      IV[13] = headerBytes[22];
      IV[14] = headerBytes[2];
      IV[15] = headerBytes[31];

      AesWrapper wrapper = new AesWrapper(Key, IV);

      string retVal = string.Empty;

      if (flag)
      {
        // Encoding accepts a customer string of at most seven characters and throws for a longer
        // one. Its characters are placed into the prefix built below.
        if (customerString.Length > 7)
        {
          throw new ArgumentException("Encoding error.");
        }

        byte[] cypherBytes = wrapper.Encrypt(encryptionString);
        // Seeded from the clock ticks cast to int, so the filler digits differ between calls. The
        // cipher bytes themselves are not randomized.
        Random random = new Random((int)DateTime.Now.Ticks);

        //Obfuscation
        foreach (byte cypherByte in cypherBytes)
        {
          // Each cipher byte becomes four digits: its decimal form, padded to three digits with
          // random digits, then one more digit. For example, byte 7 might become "741" and then
          // "7411", and byte 200 stays "200" and becomes "2008".
          string encodedByte = cypherByte.ToString();
          int len = encodedByte.Length;
          while (encodedByte.Length < 3)
          {
            //random integer range: 0-9, inc
            int randDigit = (int)Math.Round(random.NextDouble()*9);
            encodedByte = encodedByte + randDigit;
          }

          //append digit representing length of this randomly encrypted byte to the end of its encoding
          int lengthDigit = (int)Math.Round(random.NextDouble()*2);
          // Gives 0-2 for a one-digit byte, 3-5 for two digits and 6-8 for three digits. Decoding
          // reads this as the fourth digit of each group.
          int parityDigit = lengthDigit + (len - 1)*3;
          encodedByte += (parityDigit);
          //append the encoded byte to the result
          retVal += (encodedByte);
        }

        // Clears the raw cipher bytes once their digit form is in retVal.
        Array.Clear(cypherBytes, 0, cypherBytes.Length);

        string randomBinaryStr1 = string.Empty;
        string randomBinaryStr2 = string.Empty;
        // Builds two 78-character strings of random digits. In the prefix, positions 10, 20, ...,
        // 70 take customer characters 1, 2, ..., 7 while the customer string is long enough. For
        // example, customer "AB" puts 'A' at index 10 and 'B' at index 20, and index 30 gets a
        // random digit.
        for (int i = 0; i < 78; i++)
        {
          int quotient = (int)Math.Floor((double)i/10);
          if (i>0 && i%10 == 0 && customerString.Length >= quotient)
          {
            randomBinaryStr1 += customerString[quotient-1];
          }
          else
          {
            randomBinaryStr1 += (int)Math.Round(random.NextDouble()*9);
          }
          randomBinaryStr2 += (int)Math.Round(random.NextDouble()*9);
        }

        // The result length is 78 + 4 × cipher length + 78, which is the layout that decoding
        // expects.
        retVal = randomBinaryStr1 + retVal + randomBinaryStr2;
      }
      else
      {
        //trim off random binary prefix+suffix
        string deObfuscatedEncryptionString = encryptionString.Substring(78, encryptionString.Length - 78*2);

        //Create list of all digits from given string
        List<string> encodedBytes = new List<string>();
        // After the 78-character prefix and suffix are dropped, the rest is read in groups of
        // four. Any leftover characters, fewer than four, are ignored, input shorter than 156
        // characters throws from Substring, and the customer characters in the prefix are
        // discarded.
        for (int i = 0; i < deObfuscatedEncryptionString.Length/4; i++)
        {
          encodedBytes.Add(deObfuscatedEncryptionString.Substring(i*4, 4));
        }

        //flatten each encoded byte, and add each to retVal
        List<byte> EncodedBytes = new List<byte>();
        foreach (string encodedByte in encodedBytes)
        {
          // The fourth digit sets how many leading digits form the byte: 0-2 one, 3-5 two, 6 and
          // up three. For example, "7411" gives "7" and "2008" gives "200". A non-digit, or a
          // value above 255, throws from Byte.Parse.
          int parity = int.Parse(encodedByte[3].ToString());
          int count = 1;
          if (parity < 3)
          {
            count = 1;
          }
          else if (parity < 6)
          {
            count = 2;
          }
          else
          {
            count = 3;
          }
          string unMessedString = encodedByte.Substring(0, count);
          EncodedBytes.Add(Byte.Parse(unMessedString));
        }

        //decode the now clean byte[]
        retVal = wrapper.Decrypt(EncodedBytes.ToArray());
      }

      Array.Clear(Key, 0, Key.Length);
      Array.Clear(IV, 0, IV.Length);

      return retVal;
    }

    public void WriteToLog(string message)
    {
      UserMsg.WriteToLog(message);
    }

    public double RoundToDouble(double value, int roundToPlace)
    {
      return Utils.RoundToDouble(value, roundToPlace);
    }

    /// <summary>
    /// Joins the string form of every argument with commas, with no quoting or escaping. Null
    /// entries become empty fields, so {1, null, "a"} gives "1,,a", and an empty array gives an
    /// empty string.
    /// </summary>
    private string mFormat(object[] parms)
    {
      string retVal = string.Empty;
      foreach (object parm in parms)
      {
        retVal += parm + ",";
      }

      retVal = retVal.Length > 0 ? retVal.Substring(0, retVal.Length - 1) : retVal;
      return retVal;
    }
  }
}

using System;
using lorrevia.com.DTS.Common;

namespace lorrevia.com.DTS.Json
{
    /// <summary>
    /// Checks of received JSON values. A bad value throws JsonCheckException naming the field.
    /// </summary>
    public static class JsonCommon
    {
        /// <summary>
        /// Decodes a Base64 key file. Empty text, bad Base64 or a damaged key file throws.
        /// </summary>
        public static KeyFile CheckKeyFile(string inKeyFileString)
        {
            if (string.IsNullOrEmpty(inKeyFileString))
            {
                throw new JsonCheckException("KeyFile is empty");
            }
            try
            {
                return new KeyFile(inKeyFileString);
            }
            catch (FormatException ex)
            {
                throw new JsonCheckException("KeyFile is not Base64: " + ex.Message);
            }
            catch (InvalidKeyFileException ex)
            {
                throw new JsonCheckException("KeyFile is invalid: " + ex.Message);
            }
        }

        /// <summary>
        /// An ID must be 32 hex characters. It is returned in upper case, as GUID.GetGUID makes them.
        /// </summary>
        public static string CheckGUID(string inName, string inValue)
        {
            if (inValue == null || inValue.Length != 32)
            {
                throw new JsonCheckException(inName + " is not 32 hex characters: " + inValue);
            }
            foreach (char c in inValue)
            {
                if (Uri.IsHexDigit(c) == false)
                {
                    throw new JsonCheckException(inName + " is not 32 hex characters: " + inValue);
                }
            }
            return inValue.ToUpperInvariant();
        }

        /// <summary>
        /// The agent type must be a defined UploadAgentTypeCode.
        /// </summary>
        public static UploadAgentTypeCode CheckUploadAgentType(UploadAgentTypeCode inUploadAgentType)
        {
            if (Enum.IsDefined(typeof(UploadAgentTypeCode), inUploadAgentType) == false)
            {
                throw new JsonCheckException("UploadAgentType is unknown: " + ((int)inUploadAgentType).ToString());
            }
            return inUploadAgentType;
        }

        public static void CheckHostName(string inHostName)
        {
            if (string.IsNullOrEmpty(inHostName))
            {
                throw new JsonCheckException("HostName is empty");
            }
        }

        public static void CheckFilePath(string inFolderPath, string inFileName)
        {
            if (string.IsNullOrEmpty(inFolderPath))
            {
                throw new JsonCheckException("FolderPath is empty");
            }
            if (string.IsNullOrEmpty(inFileName))
            {
                throw new JsonCheckException("FileName is empty");
            }
        }

        /// <summary>
        /// A time number (milliseconds since 1970-01-01 UTC) must not be negative.
        /// </summary>
        public static void CheckTimeNumber(string inName, long inTimeNumber)
        {
            if (inTimeNumber < 0)
            {
                throw new JsonCheckException(inName + " is negative: " + inTimeNumber.ToString());
            }
        }

        public static void CheckUploadPosition(long inUploadPosition)
        {
            if (inUploadPosition < 0)
            {
                throw new JsonCheckException("UploadPosition is negative: " + inUploadPosition.ToString());
            }
        }

        public static void CheckUploadLength(long inUploadLength)
        {
            if (inUploadLength < 0)
            {
                throw new JsonCheckException("UploadLength is negative: " + inUploadLength.ToString());
            }
        }

        /// <summary>
        /// The piece length sent must be the one the key file was made with.
        /// </summary>
        public static void CheckPieceLength(KeyFile inKeyFile, int inPieceLength)
        {
            if (inKeyFile.KeyHead.PieceLength != inPieceLength)
            {
                throw new JsonCheckException("PieceLength " + inPieceLength.ToString()
                    + " differs from the key file's " + inKeyFile.KeyHead.PieceLength.ToString());
            }
        }
    }
}

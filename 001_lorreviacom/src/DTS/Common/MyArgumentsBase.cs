/*
 * Parses and checks the transfer-tuning command-line options. AddArgumentDictionary registers each
 * option with its default. GetArgumentValue then reads the values into a SpecifiedInfo plus the
 * event-log and quiet flags. Each invalid value throws EXEArgumentsErrorException. The numeric
 * options left empty become null.
 */
using System.Collections.Generic;
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Json;

namespace lorrevia.com.DTS.Common
{
	public abstract class MyArgumentsBase : MyArgumentsBase2
	{
		public SpecifiedInfo SpecifiedInfo
		{
			get { return m_SpecifiedInfo; }
		}
		private SpecifiedInfo m_SpecifiedInfo;

		public bool WriteEventLog
		{
			get { return m_WriteEventLog; }
		}
		private bool m_WriteEventLog;

		public bool Quiet
		{
			get { return m_Quiet; }
		}
		private bool m_Quiet;

		// OPTION
		private const string c_NetworkBandwidthMbps = @"/nb";

		private const string c_PieceLengthMB = @"/pl";

		private const string c_WorkerThreadCount = @"/tc";

		private const string c_DataCacheLengthMB = @"/cm";

		private const string c_WriteEventLog = @"/we";

		private const string c_Quiet = @"/q";

		private const string c_TransferAcceleration = @"/ta";

		private const string c_HttpTimeoutSeconds = @"/ht";

		public MyArgumentsBase()
		{
		}

		/// <summary>
		/// Numeric tuning options default to empty, which later reads as null. The boolean options
		/// default to the text of true or false, and the HTTP timeout defaults to the subclass's
		/// DefaultHttpTimeoutSeconds.
		/// </summary>
		protected override void AddArgumentDictionary(Dictionary<string, string> inArgumentDictionary)
		{
			inArgumentDictionary.Add(c_NetworkBandwidthMbps, string.Empty);
			inArgumentDictionary.Add(c_PieceLengthMB, string.Empty);
			inArgumentDictionary.Add(c_WorkerThreadCount, string.Empty);
			inArgumentDictionary.Add(c_DataCacheLengthMB, string.Empty);
			inArgumentDictionary.Add(c_WriteEventLog, bool.TrueString);
			inArgumentDictionary.Add(c_Quiet, bool.FalseString);
			inArgumentDictionary.Add(c_TransferAcceleration, bool.FalseString);
			inArgumentDictionary.Add(c_HttpTimeoutSeconds, DefaultHttpTimeoutSeconds.ToString());
		}
		public abstract int DefaultHttpTimeoutSeconds
		{
			get;
		}

		protected override void GetArgumentValue(EXEArguments inEXEArguments)
		{
			doGetSpecifiedInfo(inEXEArguments);
			doGetWriteEventLog(inEXEArguments);
			doGetQuiet(inEXEArguments);
		}

		private void doGetSpecifiedInfo(EXEArguments inEXEArguments)
		{
			// The HTTP timeout is read first because SpecifiedInfo takes it in its constructor;
			// the other values are then set on the new instance.
			m_SpecifiedInfo = new SpecifiedInfo(doGetInt(inEXEArguments, c_HttpTimeoutSeconds).Value);
			m_SpecifiedInfo.NetworkBandwidthMbps = doGetNetworkBandwidthMbps(inEXEArguments);
			m_SpecifiedInfo.PieceLengthMB = doGetInt(inEXEArguments, c_PieceLengthMB);
			m_SpecifiedInfo.WorkerThreadCount = doGetInt(inEXEArguments, c_WorkerThreadCount);
			m_SpecifiedInfo.DataCacheLengthMB = doGetInt(inEXEArguments, c_DataCacheLengthMB);
			m_SpecifiedInfo.TransferAcceleration = doGetBool(inEXEArguments, c_TransferAcceleration);
			// Transfer acceleration is rejected when the dataset type is Standard.
			if (m_SpecifiedInfo.TransferAcceleration)
			{
				if (JsonDataset.DatasetType == DatasetTypeCode.Standard)
				{
					throw new EXEArgumentsErrorException("This DatasetType can not use Transfer Acceleration");
				}
			}
		}
		private void doGetWriteEventLog(EXEArguments inEXEArguments)
		{
			if (!bool.TryParse(inEXEArguments[c_WriteEventLog], out m_WriteEventLog))
			{
				throw new EXEArgumentsErrorException("Invalid " + c_WriteEventLog);
			}
		}
		private void doGetQuiet(EXEArguments inEXEArguments)
		{
			if (!bool.TryParse(inEXEArguments[c_Quiet], out m_Quiet))
			{
				throw new EXEArgumentsErrorException("Invalid " + c_Quiet);
			}
		}
		/// <summary>
		/// The bandwidth must be between 8 and the configured maximum and a multiple of 8. For
		/// example, 100 gives 100 / 8 = 12, and 12 × 8 = 96 differs from 100, so it is rejected,
		/// while 96 passes.
		/// </summary>
		private int? doGetNetworkBandwidthMbps(EXEArguments inEXEArguments)
		{
			int? rInt = doGetInt(inEXEArguments, c_NetworkBandwidthMbps);
			if (!rInt.HasValue)
			{
				return null;
			}
			
			if (rInt < 8)
			{
				throw new EXEArgumentsErrorException("Invalid " + c_NetworkBandwidthMbps + "(Minimum Error)");
			}

			if (rInt > INIDTSEnvironments.INIInstance.MaximumNetworkBandwidthMbps)
			{
				throw new EXEArgumentsErrorException("Invalid " + c_NetworkBandwidthMbps + "(Maximum Error)");
			}

			int rIntValue = rInt.Value;
			int rIntValueQ = rIntValue / 8;
			if (rIntValue != rIntValueQ * 8)
			{
				throw new EXEArgumentsErrorException("Invalid " + c_NetworkBandwidthMbps + "(Not Multiple of 8)");
			}
			return rInt;
		}

		/// <summary>
		/// An empty value means not specified and gives null. Non-numeric text, zero or negative
		/// numbers throw.
		/// </summary>
		private int? doGetInt(EXEArguments inEXEArguments, string inKey)
		{
			string rText = inEXEArguments[inKey];
			if (string.IsNullOrEmpty(rText))
			{
				return null;
			}

			int rValue;
			if (!int.TryParse(rText, out rValue))
			{
				throw new EXEArgumentsErrorException("Invalid " + inKey);
			}
			if (rValue < 1)
			{
				throw new EXEArgumentsErrorException("Invalid " + inKey + "(Minimum Error)");
			}
			return rValue;
		}
		private bool doGetBool(EXEArguments inEXEArguments, string inKey)
		{
			bool rValue;
			if (!bool.TryParse(inEXEArguments[inKey], out rValue))
			{
				throw new EXEArgumentsErrorException("Invalid " + inKey);
			}
			return rValue;
		}
	}
}

/*
 * Resolves the command-line settings every DTS tool shares: the INI file, the owner code and the
 * dataset code, and then the dataset's JSON description fetched over the REST API. The constructor
 * does the whole job in a fixed order. It declares argument names with defaults, lets a subclass
 * add its own, parses them, and loads and checks the INI settings. It then resolves the owner,
 * which the dataset lookup needs, and finally hands the parsed arguments back to the subclass.
 * Invalid input surfaces as EXEArgumentsErrorException.
 */
using lorrevia.com.DTS.Json;
using lorrevia.com.UCS.Relay.Common;
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTSCore.Common;
using lorrevia.com.UCS.Rest;
using System.Collections.Generic;
using System.Net;

namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// コマンド引数基底クラスです。
    /// </summary>
    public abstract class MyArgumentsBase2
    {
        /// <summary>
        /// オーナーCDの引数名を取得します。
        /// </summary>
        private const string c_OwnerCD = "/oc";

        /// <summary>
        /// データセットCDの引数名を取得します。
        /// </summary>
        private const string c_DatasetCD = "/dc";

        /// <summary>
        /// INIファイル名の引数名を取得します。
        /// </summary>
        private const string c_INIFileName = "/ini";

        /// <summary>
        /// INI Relay ENVを取得します。
        /// </summary>
        public INIRelayENV INIRelayENV { get; private set; }

        /// <summary>
        /// オーナーCDを元に取得したHyperDBのオーナーIDを取得します。
        /// </summary>
        public string OwnerID { get; private set; }

        /// <summary>
        /// オーナーCDを取得します。
        /// </summary>
        public string OwnerCD { get { return m_OwnerCD; } }

        /// <summary>
        /// オーナーCD
        /// </summary>
        private string m_OwnerCD;

        /// <summary>
        /// データセットCDを取得します。
        /// </summary>
        public string DatasetCD { get { return m_DatasetCD; } }

        /// <summary>
        /// データセットCD
        /// </summary>
        private string m_DatasetCD;

        /// <summary>
        /// JsonDatasetを取得します。
        /// </summary>
        public JsonDataset JsonDataset { get { return m_JsonDataset; } }

        /// <summary>
        /// JsonDataset
        /// </summary>
        private JsonDataset m_JsonDataset;

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public MyArgumentsBase2()
        {
            // Keys are the switch names; values are the defaults used when a switch is absent, so
            // an empty owner or dataset code means "not given".
            Dictionary<string, string> LocalArgumentDictionary = new Dictionary<string, string>();

            LocalArgumentDictionary.Add(c_OwnerCD, string.Empty);
            LocalArgumentDictionary.Add(c_DatasetCD, string.Empty);
            LocalArgumentDictionary.Add(c_INIFileName, INIRelayENV.DefaultFileName);
            // This virtual call runs inside the base constructor, before a derived constructor's
            // body, so an override must not rely on fields that body assigns.
            AddArgumentDictionary(LocalArgumentDictionary);

            EXEArguments LocalEXEArguments = new EXEArguments(LocalArgumentDictionary);

            // The INI file is loaded before the owner code is resolved, because an omitted /oc
            // falls back to the INI's primary owner code.
            INIRelayENV = new INIRelayENV(LocalEXEArguments[c_INIFileName]);
            INIRelayENV.CheckSetting2Throw();

            // Owner must be resolved first: doAPI_GetDataset, reached from doGetDatasetCD, builds
            // its URL from OwnerID.
            doGetOwnerCD(LocalEXEArguments);
            doGetDatasetCD(LocalEXEArguments);

            // Runs last, so overrides can already read OwnerID, DatasetCD and JsonDataset.
            GetArgumentValue(LocalEXEArguments);
        }

        /// <summary>
        /// 引数定義をDictionaryに追加をします。
        /// </summary>
        /// <param name="inArgumentDictionary"></param>
        protected virtual void AddArgumentDictionary(Dictionary<string, string> inArgumentDictionary) { }

        /// <summary>
        /// 引数値を取得します。
        /// </summary>
        /// <param name="inEXEArguments"></param>
        protected virtual void GetArgumentValue(EXEArguments inEXEArguments) { }

        /// <summary>
        /// オーナーCD取得処理を行います。
        /// </summary>
        /// <param name="inEXEArguments"></param>
        private void doGetOwnerCD(EXEArguments inEXEArguments)
        {
            // An empty value and an absent /oc are treated alike and both fall back to the INI
            // setting.
            if (string.IsNullOrEmpty(inEXEArguments[c_OwnerCD]) == true)
            {
                this.m_OwnerCD = this.INIRelayENV.PrimaryOwnerCD;
            }
            else
            {
                this.m_OwnerCD = inEXEArguments[c_OwnerCD];
            }

            Code_OwnerCD.CheckResultCode LocalCheckResultCode;
            // Check_All writes its normalized form of the code back into m_OwnerCD, so the later
            // GetID call sees the checked value, not the raw argument.
            LocalCheckResultCode = Code_OwnerCD.Check_All(this.m_OwnerCD, out this.m_OwnerCD);
            if (LocalCheckResultCode != Code_OwnerCD.CheckResultCode.OK)
            {
                // The message names the switch and the failing check result, for example "Invalid
                // /oc(...)".
                throw new EXEArgumentsErrorException("Invalid " + c_OwnerCD + "(" + LocalCheckResultCode.ToString() + ")");
            }

            this.OwnerID = Code_OwnerCD.GetID(this.m_OwnerCD);
        }

        /// <summary>
        /// データセットCD、JsonDataset取得処理を行います。
        /// </summary>
        /// <param name="inEXEArguments"></param>
        private void doGetDatasetCD(EXEArguments inEXEArguments)
        {
            string NewDatasetCD = inEXEArguments[c_DatasetCD];
            if (string.IsNullOrEmpty(NewDatasetCD) == true)
            {
                // The base returns an empty string, so unless a subclass overrides this, a missing
                // /dc reaches Check below as empty.
                NewDatasetCD = GetDefaultDatasetCD();
            }

            Code_DatasetCD.CheckResultCode LocalCheckResultCode;
            LocalCheckResultCode = lorrevia.com.Bridge.Common.Code_DatasetCD.Check(NewDatasetCD, out m_DatasetCD);
            if (LocalCheckResultCode != lorrevia.com.Bridge.Common.Code_DatasetCD.CheckResultCode.OK)
            {
                throw new EXEArgumentsErrorException("Invalid " + c_DatasetCD + "(" + LocalCheckResultCode.ToString() + ")");
            }

            // Only UCSAPIControlBadRequest is mapped to an argument error; every other exception,
            // such as a network failure, propagates unchanged.
            try
            {
                using (UCSAPIControl LocalUCSAPIControl = new UCSAPIControl(INIRelayENV, false))
                {
                    UCSResultInfo LocalUCSResultInfo = LocalUCSAPIControl.CallAPI_RetryControl(doAPI_GetDataset);

                    // The response body is parsed into the dataset object exposed by JsonDataset.
                    m_JsonDataset = JsonDataset.GetObject(LocalUCSResultInfo.Content);
                }
            }
            catch (UCSAPIControlBadRequest e)
            {
                throw new EXEArgumentsErrorException(e.Message);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// デフォルトのDatasetCD取得
        /// </summary>
        /// <returns></returns>
        protected virtual string GetDefaultDatasetCD()
        {
            return string.Empty;
        }

        /// <summary>
        /// DTS API
        /// </summary>
        /// <param name="inUCSRestClient"></param>
        /// <returns></returns>
        private UCSResultInfo doAPI_GetDataset(UCSRestClient inUCSRestClient)
        {
            // The dataset is addressed by its code with a "cd@" prefix under the owner's ID, for
            // example Owners/{OwnerID}/Datasets/cd@SALES for dataset code SALES.
            UCSResultInfo LocalUCSResultInfo = inUCSRestClient.Get(
                string.Format("/dtsapi/2017-12-27/Owners/{0}/Datasets/{1}",
                OwnerID,
                "cd@" + DatasetCD));

            if (LocalUCSResultInfo.HttpStatus != HttpStatusCode.OK)
            {
                // Any non-200 status is raised as the result's own bad-request exception, so the
                // caller never parses an error body as a dataset.
                throw LocalUCSResultInfo.UCSBadRequestException;
            }

            return LocalUCSResultInfo;
        }
    }
}

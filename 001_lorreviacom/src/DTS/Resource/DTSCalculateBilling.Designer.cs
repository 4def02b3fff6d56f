namespace lorrevia.com.DTS.Resource {

    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを介して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class DTSCalculateBilling {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal DTSCalculateBilling() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("lorrevia.com.DTS.Resource.DTSCalculateBilling", typeof(DTSCalculateBilling).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの現在のスレッドの CurrentUICulture
        ///   プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   粗利設定のアップロードに失敗しました。設定情報を確認してください。 のローカライズされた文字列を検索します。
        /// </summary>
        internal static string msg5000 {
            get {
                return ResourceManager.GetString("msg5000", resourceCulture);
            }
        }
        
        /// <summary>
        ///   固定料金設定のアップロードに失敗しました。設定情報を確認してください。 のローカライズされた文字列を検索します。
        /// </summary>
        internal static string msg5001 {
            get {
                return ResourceManager.GetString("msg5001", resourceCulture);
            }
        }
        
        /// <summary>
        ///   按分先設定のアップロードに失敗しました。設定値を確認してください。 のローカライズされた文字列を検索します。
        /// </summary>
        internal static string msg5200 {
            get {
                return ResourceManager.GetString("msg5200", resourceCulture);
            }
        }
        
        /// <summary>
        ///   按分設定のアップロードに失敗しました。設定値を確認してください。 のローカライズされた文字列を検索します。
        /// </summary>
        internal static string msg5201 {
            get {
                return ResourceManager.GetString("msg5201", resourceCulture);
            }
        }
        
        /// <summary>
        ///   予期しないエラーが発生しました。エラーデータを採取して、製品サポート窓口にお問い合わせください。 のローカライズされた文字列を検索します。
        /// </summary>
        internal static string msg9003 {
            get {
                return ResourceManager.GetString("msg9003", resourceCulture);
            }
        }
    }
}

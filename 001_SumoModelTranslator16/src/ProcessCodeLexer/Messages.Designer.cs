namespace ProcessCodeLexer {
    using System;
    
    
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder が ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Messages() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SMT.ProcessCodeLexer.Messages", typeof(Messages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   現在のスレッドの CurrentUICulture プロパティをすべてのリソース参照に対し
        ///   オーバーライドします。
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
        ///   配列のテーブルのインデクスと添え字がアンマッチです。の型に一致する String をルックアップします。
        /// </summary>
        internal static string ArrayBoundaryMismatch {
            get {
                return ResourceManager.GetString("ArrayBoundaryMismatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   数式の拡張で内部エラーが発生しました。の型に一致する String をルックアップします。
        /// </summary>
        internal static string DecoratorMissingPrefixesError {
            get {
                return ResourceManager.GetString("DecoratorMissingPrefixesError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例外メッセージ:の型に一致する String をルックアップします。
        /// </summary>
        internal static string ExceptionMessage {
            get {
                return ResourceManager.GetString("ExceptionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   記号や括弧、カンマは展開できる場所を越えています。の型に一致する String をルックアップします。
        /// </summary>
        internal static string ExpandableExcess {
            get {
                return ResourceManager.GetString("ExpandableExcess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   数式の展開中にエラーが発生しました。の型に一致する String をルックアップします。
        /// </summary>
        internal static string ExpansionError {
            get {
                return ResourceManager.GetString("ExpansionError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   期待したもの:の型に一致する String をルックアップします。
        /// </summary>
        internal static string Expected {
            get {
                return ResourceManager.GetString("Expected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   数式:の型に一致する String をルックアップします。
        /// </summary>
        internal static string Expression {
            get {
                return ResourceManager.GetString("Expression", resourceCulture);
            }
        }
        
        /// <summary>
        ///   見つけたもの:の型に一致する String をルックアップします。
        /// </summary>
        internal static string Found {
            get {
                return ResourceManager.GetString("Found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   識別子:の型に一致する String をルックアップします。
        /// </summary>
        internal static string Identifier {
            get {
                return ResourceManager.GetString("Identifier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   添字:の型に一致する String をルックアップします。
        /// </summary>
        internal static string Index {
            get {
                return ResourceManager.GetString("Index", resourceCulture);
            }
        }
        
        /// <summary>
        ///   数式の拡張で内部エラーが発生しました。の型に一致する String をルックアップします。
        /// </summary>
        internal static string LexerExpansionError {
            get {
                return ResourceManager.GetString("LexerExpansionError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   添え字のない配列テーブルです。の型に一致する String をルックアップします。
        /// </summary>
        internal static string MissingIndexArrayTable {
            get {
                return ResourceManager.GetString("MissingIndexArrayTable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   添え字が不足しています。の型に一致する String をルックアップします。
        /// </summary>
        internal static string MissingIndexUsage {
            get {
                return ResourceManager.GetString("MissingIndexUsage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   式の表現でエラーが発生しました。の型に一致する String をルックアップします。
        /// </summary>
        internal static string MissingModelInfo {
            get {
                return ResourceManager.GetString("MissingModelInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   式の表現でエラーが発生しました。の型に一致する String をルックアップします。
        /// </summary>
        internal static string ModelError {
            get {
                return ResourceManager.GetString("ModelError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   式の表現でエラーが発生しました。の型に一致する String をルックアップします。
        /// </summary>
        internal static string PorpertyError {
            get {
                return ResourceManager.GetString("PorpertyError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   名称:の型に一致する String をルックアップします。
        /// </summary>
        internal static string PropertyName {
            get {
                return ResourceManager.GetString("PropertyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   プロパティ名:の型に一致する String をルックアップします。
        /// </summary>
        internal static string PropertyPart {
            get {
                return ResourceManager.GetString("PropertyPart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   属性:の型に一致する String をルックアップします。
        /// </summary>
        internal static string PropertyValue {
            get {
                return ResourceManager.GetString("PropertyValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   行:の型に一致する String をルックアップします。
        /// </summary>
        internal static string RowNumber {
            get {
                return ResourceManager.GetString("RowNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   火の玉ワークシート:の型に一致する String をルックアップします。
        /// </summary>
        internal static string Sheet {
            get {
                return ResourceManager.GetString("Sheet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   内部エラーが発生しました。の型に一致する String をルックアップします。
        /// </summary>
        internal static string SubstitutionCollectionError {
            get {
                return ResourceManager.GetString("SubstitutionCollectionError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   記号:の型に一致する String をルックアップします。
        /// </summary>
        internal static string Symbol {
            get {
                return ResourceManager.GetString("Symbol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   テーブル名:の型に一致する String をルックアップします。
        /// </summary>
        internal static string TableInfo {
            get {
                return ResourceManager.GetString("TableInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   テーブル名:の型に一致する String をルックアップします。
        /// </summary>
        internal static string TableName {
            get {
                return ResourceManager.GetString("TableName", resourceCulture);
            }
        }
    }
}

namespace Velnera.Properties {
    using System;
    
    
    /// <summary>
    ///  Класс ресурсов со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс был автоматически создан при помощи StronglyTypedResourceBuilder
    // класс с помощью таких средств, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public partial class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///  Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Velnera.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурсов со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string About {
            get {
                return ResourceManager.GetString("About", resourceCulture);
            }
        }
        
        public static string Abs {
            get {
                return ResourceManager.GetString("Abs", resourceCulture);
            }
        }
        
        public static string Action {
            get {
                return ResourceManager.GetString("Action", resourceCulture);
            }
        }
        
        public static string Add {
            get {
                return ResourceManager.GetString("Add", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string Ch {
            get {
                return ResourceManager.GetString("Ch", resourceCulture);
            }
        }
        
        public static string Clear {
            get {
                return ResourceManager.GetString("Clear", resourceCulture);
            }
        }
        
        public static string ClosingBracket {
            get {
                return ResourceManager.GetString("ClosingBracket", resourceCulture);
            }
        }
        
        public static string Copy {
            get {
                return ResourceManager.GetString("Copy", resourceCulture);
            }
        }
        
        public static string Cos {
            get {
                return ResourceManager.GetString("Cos", resourceCulture);
            }
        }
        
        public static string Ctg {
            get {
                return ResourceManager.GetString("Ctg", resourceCulture);
            }
        }
        
        public static string Cth {
            get {
                return ResourceManager.GetString("Cth", resourceCulture);
            }
        }
        
        public static string Cut {
            get {
                return ResourceManager.GetString("Cut", resourceCulture);
            }
        }
        
        public static string DecimalPoint {
            get {
                return ResourceManager.GetString("DecimalPoint", resourceCulture);
            }
        }
        
        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        public static string Div {
            get {
                return ResourceManager.GetString("Div", resourceCulture);
            }
        }
        
        public static string Download {
            get {
                return ResourceManager.GetString("Download", resourceCulture);
            }
        }
        
        public static string ExInfo_ArgumentError {
            get {
                return ResourceManager.GetString("ExInfo_ArgumentError", resourceCulture);
            }
        }
        
        public static string ExInfo_BracketError {
            get {
                return ResourceManager.GetString("ExInfo_BracketError", resourceCulture);
            }
        }
        
        public static string ExInfo_CBracketError {
            get {
                return ResourceManager.GetString("ExInfo_CBracketError", resourceCulture);
            }
        }
        
        public static string ExInfo_CFBracketError {
            get {
                return ResourceManager.GetString("ExInfo_CFBracketError", resourceCulture);
            }
        }
        
        public static string ExInfo_CPBracketError {
            get {
                return ResourceManager.GetString("ExInfo_CPBracketError", resourceCulture);
            }
        }
        
        public static string ExInfo_DecimalPointError {
            get {
                return ResourceManager.GetString("ExInfo_DecimalPointError", resourceCulture);
            }
        }
        
        public static string ExInfo_EmptyBracketError {
            get {
                return ResourceManager.GetString("ExInfo_EmptyBracketError", resourceCulture);
            }
        }
        
        public static string ExInfo_EmptyExpressionError {
            get {
                return ResourceManager.GetString("ExInfo_EmptyExpressionError", resourceCulture);
            }
        }
        
        public static string ExInfo_FirstSignError {
            get {
                return ResourceManager.GetString("ExInfo_FirstSignError", resourceCulture);
            }
        }
        
        public static string ExInfo_FunctionError {
            get {
                return ResourceManager.GetString("ExInfo_FunctionError", resourceCulture);
            }
        }
        
        public static string ExInfo_LastSignError {
            get {
                return ResourceManager.GetString("ExInfo_LastSignError", resourceCulture);
            }
        }
        
        public static string ExInfo_NegativeArgumentError {
            get {
                return ResourceManager.GetString("ExInfo_NegativeArgumentError", resourceCulture);
            }
        }
        
        public static string ExInfo_OBracketError {
            get {
                return ResourceManager.GetString("ExInfo_OBracketError", resourceCulture);
            }
        }
        
        public static string ExInfo_OFBracketError {
            get {
                return ResourceManager.GetString("ExInfo_OFBracketError", resourceCulture);
            }
        }
        
        public static string ExInfo_OPBracketError {
            get {
                return ResourceManager.GetString("ExInfo_OPBracketError", resourceCulture);
            }
        }
        
        public static string ExInfo_PercentError {
            get {
                return ResourceManager.GetString("ExInfo_PercentError", resourceCulture);
            }
        }
        
        public static string ExInfo_ResultError {
            get {
                return ResourceManager.GetString("ExInfo_ResultError", resourceCulture);
            }
        }
        
        public static string ExInfo_SignError {
            get {
                return ResourceManager.GetString("ExInfo_SignError", resourceCulture);
            }
        }
        
        public static string ExInfo_SignsOnSuccessionError {
            get {
                return ResourceManager.GetString("ExInfo_SignsOnSuccessionError", resourceCulture);
            }
        }
        
        public static string ExInfo_UnknownFunctionError {
            get {
                return ResourceManager.GetString("ExInfo_UnknownFunctionError", resourceCulture);
            }
        }
        
        public static string Exit {
            get {
                return ResourceManager.GetString("Exit", resourceCulture);
            }
        }
        
        public static string Exp {
            get {
                return ResourceManager.GetString("Exp", resourceCulture);
            }
        }
        
        public static string Fact {
            get {
                return ResourceManager.GetString("Fact", resourceCulture);
            }
        }
        
        public static string File {
            get {
                return ResourceManager.GetString("File", resourceCulture);
            }
        }
        
        public static string FullScreen {
            get {
                return ResourceManager.GetString("FullScreen", resourceCulture);
            }
        }
        
        public static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }
        
        public static string Information {
            get {
                return ResourceManager.GetString("Information", resourceCulture);
            }
        }
        
        public static string InstallVersion {
            get {
                return ResourceManager.GetString("InstallVersion", resourceCulture);
            }
        }
        
        public static string Int {
            get {
                return ResourceManager.GetString("Int", resourceCulture);
            }
        }
        
        public static string LatestVersion {
            get {
                return ResourceManager.GetString("LatestVersion", resourceCulture);
            }
        }
        
        public static string Lg {
            get {
                return ResourceManager.GetString("Lg", resourceCulture);
            }
        }
        
        public static string Ln {
            get {
                return ResourceManager.GetString("Ln", resourceCulture);
            }
        }
        
        public static string Mult {
            get {
                return ResourceManager.GetString("Mult", resourceCulture);
            }
        }
        
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        public static string OpenDownloadPage {
            get {
                return ResourceManager.GetString("OpenDownloadPage", resourceCulture);
            }
        }
        
        public static string OpeningBracket {
            get {
                return ResourceManager.GetString("OpeningBracket", resourceCulture);
            }
        }
        
        public static string Paste {
            get {
                return ResourceManager.GetString("Paste", resourceCulture);
            }
        }
        
        public static string Percent {
            get {
                return ResourceManager.GetString("Percent", resourceCulture);
            }
        }
        
        public static string Power {
            get {
                return ResourceManager.GetString("Power", resourceCulture);
            }
        }
        
        public static string Print {
            get {
                return ResourceManager.GetString("Print", resourceCulture);
            }
        }
        
        public static string Repeat {
            get {
                return ResourceManager.GetString("Repeat", resourceCulture);
            }
        }
        
        public static string Result {
            get {
                return ResourceManager.GetString("Result", resourceCulture);
            }
        }
        
        public static string Round {
            get {
                return ResourceManager.GetString("Round", resourceCulture);
            }
        }
        
        public static string SendEMail {
            get {
                return ResourceManager.GetString("SendEMail", resourceCulture);
            }
        }
        
        public static string Sh {
            get {
                return ResourceManager.GetString("Sh", resourceCulture);
            }
        }
        
        public static string Sin {
            get {
                return ResourceManager.GetString("Sin", resourceCulture);
            }
        }
        
        public static string Sqrt {
            get {
                return ResourceManager.GetString("Sqrt", resourceCulture);
            }
        }
        
        public static string Sub {
            get {
                return ResourceManager.GetString("Sub", resourceCulture);
            }
        }
        
        public static string Tg {
            get {
                return ResourceManager.GetString("Tg", resourceCulture);
            }
        }
        
        public static string Th {
            get {
                return ResourceManager.GetString("Th", resourceCulture);
            }
        }
        
        public static string Undo {
            get {
                return ResourceManager.GetString("Undo", resourceCulture);
            }
        }
        
        public static string UpdateIstNotAccessible {
            get {
                return ResourceManager.GetString("UpdateIstNotAccessible", resourceCulture);
            }
        }
        
        public static string VerifyUpdate {
            get {
                return ResourceManager.GetString("VerifyUpdate", resourceCulture);
            }
        }
        
        public static string WebSite {
            get {
                return ResourceManager.GetString("WebSite", resourceCulture);
            }
        }
        
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
    }
}

namespace WebGameShellNet10.Properties {
    using System;
    
    
    /// <summary>
    ///   一个强类型的资源类，用于查找本地化的字符串等。
    /// </summary>
    // 此类是由 StronglyTypedResourceBuilder
    // 类通过类似于 ResGen 或 Visual Studio 的工具自动生成的。
    // 若要添加或移除成员，请编辑 .ResX 文件，然后重新运行 ResGen
    // (以 /str 作为命令选项)，或重新生成 VS 项目。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   返回此类使用的已缓存的 ResourceManager 实例。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WebGameShellNet10.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   将当前线程的 CurrentUICulture 属性
        ///   重写为此强类型资源类的所有资源查找。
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
        ///   查找 allconfig 的本地化字符串。
        /// </summary>
        internal static string allconfig {
            get {
                return ResourceManager.GetString("allconfig", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 System.Byte[] 类型的 System.Byte[] 的本地化资源。
        /// </summary>
        internal static byte[] bg {
            get {
                object obj = ResourceManager.GetObject("bg", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   查找类似 System.Byte[] 类型的 System.Byte[] 的本地化资源。
        /// </summary>
        internal static byte[] clearn {
            get {
                object obj = ResourceManager.GetObject("clearn", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   查找类似 System.Byte[] 类型的 System.Byte[] 的本地化资源。
        /// </summary>
        internal static byte[] clearo {
            get {
                object obj = ResourceManager.GetObject("clearo", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   查找类似 System.Byte[] 类型的 System.Byte[] 的本地化资源。
        /// </summary>
        internal static byte[] closen {
            get {
                object obj = ResourceManager.GetObject("closen", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   查找类似 System.Byte[] 类型的 System.Byte[] 的本地化资源。
        /// </summary>
        internal static byte[] closeo {
            get {
                object obj = ResourceManager.GetObject("closeo", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   查找 System.Drawing.Icon 类型的本地化资源。
        /// </summary>
        internal static System.Drawing.Icon icon {
            get {
                object obj = ResourceManager.GetObject("icon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   查找类似 System.Byte[] 类型的 System.Byte[] 的本地化资源。
        /// </summary>
        internal static byte[] iconpng48 {
            get {
                object obj = ResourceManager.GetObject("iconpng48", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   查找类似 System.Byte[] 类型的 System.Byte[] 的本地化资源。
        /// </summary>
        internal static byte[] minn {
            get {
                object obj = ResourceManager.GetObject("minn", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   查找类似 System.Byte[] 类型的 System.Byte[] 的本地化资源。
        /// </summary>
        internal static byte[] mino {
            get {
                object obj = ResourceManager.GetObject("mino", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   查找类似 System.Byte[] 类型的 System.Byte[] 的本地化资源。
        /// </summary>
        internal static byte[] sclosen {
            get {
                object obj = ResourceManager.GetObject("sclosen", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   查找类似 System.Byte[] 类型的 System.Byte[] 的本地化资源。
        /// </summary>
        internal static byte[] scloseo {
            get {
                object obj = ResourceManager.GetObject("scloseo", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   查找类似 System.Byte[] 类型的 System.Byte[] 的本地化资源。
        /// </summary>
        internal static byte[] shiden {
            get {
                object obj = ResourceManager.GetObject("shiden", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   查找类似 System.Byte[] 类型的 System.Byte[] 的本地化资源。
        /// </summary>
        internal static byte[] shideo {
            get {
                object obj = ResourceManager.GetObject("shideo", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   查找类似 System.Byte[] 类型的 System.Byte[] 的本地化资源。
        /// </summary>
        internal static byte[] smaxdn {
            get {
                object obj = ResourceManager.GetObject("smaxdn", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   查找类似 System.Byte[] 类型的 System.Byte[] 的本地化资源。
        /// </summary>
        internal static byte[] smaxdo {
            get {
                object obj = ResourceManager.GetObject("smaxdo", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   查找类似 System.Byte[] 类型的 System.Byte[] 的本地化资源。
        /// </summary>
        internal static byte[] smaxn {
            get {
                object obj = ResourceManager.GetObject("smaxn", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   查找类似 System.Byte[] 类型的 System.Byte[] 的本地化资源。
        /// </summary>
        internal static byte[] smaxo {
            get {
                object obj = ResourceManager.GetObject("smaxo", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   查找类似 System.Byte[] 类型的 System.Byte[] 的本地化资源。
        /// </summary>
        internal static byte[] sminn {
            get {
                object obj = ResourceManager.GetObject("sminn", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   查找类似 System.Byte[] 类型的 System.Byte[] 的本地化资源。
        /// </summary>
        internal static byte[] smino {
            get {
                object obj = ResourceManager.GetObject("smino", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   查找类似 System.Byte[] 类型的 System.Byte[] 的本地化资源。
        /// </summary>
        internal static byte[] soptionn {
            get {
                object obj = ResourceManager.GetObject("soptionn", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   查找类似 System.Byte[] 类型的 System.Byte[] 的本地化资源。
        /// </summary>
        internal static byte[] soptiono {
            get {
                object obj = ResourceManager.GetObject("soptiono", resourceCulture);
                return ((byte[])(obj));
            }
        }
    }
}

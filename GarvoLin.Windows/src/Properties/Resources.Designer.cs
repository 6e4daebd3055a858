namespace GarvoLin.Windows.Properties {
    
    
    /// <summary>
    ///   Uma classe de tipo de recurso fortemente tipado para pesquisar cadeias de caracteres localizadas etc.
    /// </summary>
    // Esta classe foi gerada automaticamente pela classe StronglyTypedResourceBuilder
    // através de uma ferramenta como ResGen ou Visual Studio.
    // Para adicionar ou remover um associado, edite o arquivo .ResX e execute ResGen novamente
    // com a opção /str ou recrie o projeto do VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Retorna a instância de ResourceManager armazenada em cache usada por essa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GarvoLin.Windows.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Substitui a propriedade CurrentUICulture do thread atual para todas as
        ///   pesquisas de recursos que usam essa classe de recurso fortemente tipado.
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
		
		public static System.Drawing.Bitmap dedo {
            get {
                object obj = ResourceManager.GetObject("dedo", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
		
		public static System.Drawing.Bitmap epi {
            get {
                object obj = ResourceManager.GetObject("epi", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
		
		public static System.Drawing.Bitmap epi_kit {
            get {
                object obj = ResourceManager.GetObject("epi_kit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
		
		public static System.Drawing.Bitmap icone_buscar {
            get {
                object obj = ResourceManager.GetObject("icone_buscar", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
		
		public static System.Drawing.Bitmap icone_controle_epi {
            get {
                object obj = ResourceManager.GetObject("icone_controle_epi", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
		
		public static System.Drawing.Bitmap icone_exames {
            get {
                object obj = ResourceManager.GetObject("icone_exames", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
		
		public static System.Drawing.Bitmap impression {
            get {
                object obj = ResourceManager.GetObject("impression", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
		
		public static System.Drawing.Bitmap lixeira {
            get {
                object obj = ResourceManager.GetObject("lixeira", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
		
		public static System.Drawing.Bitmap profile {
            get {
                object obj = ResourceManager.GetObject("profile", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
		
		public static System.Drawing.Bitmap sucess_alert_16 {
            get {
                object obj = ResourceManager.GetObject("sucess_alert_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
		
		public static System.Drawing.Bitmap warning_alert_16 {
            get {
                object obj = ResourceManager.GetObject("warning_alert_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}

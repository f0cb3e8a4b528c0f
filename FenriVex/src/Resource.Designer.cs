#pragma warning disable 1591

namespace FenriVex {
    
    
    /// <summary>
    ///  Fake class to satisfy Xamarin.Android compilations without ResGen.exe (Xamarin Studio) or MSBuild 2013
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
    public partial class Resource {
        static Resource() {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }

        public static void UpdateIdValues() {
        }
        
        public partial class Attribute {
            
            static Attribute() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Attribute() {
            }
        }
        
        public partial class Drawable {
            
            // aapt resource value: 0x7f020000
            public const int Background_Landscape = 2130837504;
            
            // aapt resource value: 0x7f020001
            public const int Background_Portrait = 2130837505;
            
            // aapt resource value: 0x7f020002
            public const int Icon = 2130837506;
            
            // aapt resource value: 0x7f020003
            public const int Icon_small = 2130837507;
            
            // aapt resource value: 0x7f020004
            public const int Save = 2130837508;
            
            // aapt resource value: 0x7f020005
            public const int Splash_Landscape = 2130837509;
            
            // aapt resource value: 0x7f020006
            public const int Splash_Portrait = 2130837510;
            
            static Drawable() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Drawable() {
            }
        }
        
        public partial class Id {
            
            // aapt resource value: 0x7f070000
            public const int header_view_text_view = 2131165184;
            
            // aapt resource value: 0x7f070001
            public const int horizontal_text_view_left_text_view = 2131165185;
            
            // aapt resource value: 0x7f070002
            public const int horizontal_text_view_right_text_view = 2131165186;
            
            // aapt resource value: 0x7f070003
            public const int image_text_view_image_view = 2131165187;
            
            // aapt resource value: 0x7f070004
            public const int image_text_view_text_view = 2131165188;
            
            // aapt resource value: 0x7f070006
            public const int ThorView = 2131165190;
            
            // aapt resource value: 0x7f070005
            public const int mainLayout = 2131165189;
            
            // aapt resource value: 0x7f070007
            public const int downloadPanel = 2131165191;
            
            // aapt resource value: 0x7f070008
            public const int textView1 = 2131165192;
            
            // aapt resource value: 0x7f070009
            public const int progressBar1 = 2131165193;
            
            // aapt resource value: 0x7f07000a
            public const int vertical_text_view_upper_text_view = 2131165194;
            
            // aapt resource value: 0x7f07000b
            public const int vertical_text_view_lower_text_view = 2131165195;
            
            // aapt resource value: 0x7f07000c
            public const int menu_save = 2131165196;
            
            // aapt resource value: 0x7f07000d
            public const int menu_models = 2131165197;
            
            static Id() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Id() {
            }
        }
        
        public partial class Layout {
            
            // aapt resource value: 0x7f030000
            public const int ListHeaderViewItem = 2130903040;
            
            // aapt resource value: 0x7f030001
            public const int ModelHorizontalListViewItem = 2130903041;
            
            // aapt resource value: 0x7f030002
            public const int ModelImageListViewItem = 2130903042;
            
            // aapt resource value: 0x7f030003
            public const int Main = 2130903043;
            
            // aapt resource value: 0x7f030004
            public const int Splash_Landscape = 2130903044;
            
            // aapt resource value: 0x7f030005
            public const int Splash_Portrait = 2130903045;
            
            // aapt resource value: 0x7f030006
            public const int ModelVerticalListViewItem = 2130903046;
            
            static Layout() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Layout() {
            }
        }
        
        public partial class Menu {
            
            // aapt resource value: 0x7f060000
            public const int ActionMenu = 2131099648;
            
            static Menu() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Menu() {
            }
        }
        
        public partial class String {
            
            // aapt resource value: 0x7f040000
            public const int ApplicationName = 2130968576;
            
            // aapt resource value: 0x7f040001
            public const int menu_save = 2130968577;
            
            // aapt resource value: 0x7f040002
            public const int menu_models = 2130968578;
            
            static String() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private String() {
            }
        }
        
        public partial class Style {
            
            // aapt resource value: 0x7f050000
            public const int StandardLinearLayout = 2131034112;
            
            // aapt resource value: 0x7f050001
            public const int StandardTextSize = 2131034113;
            
            // aapt resource value: 0x7f050002
            public const int HeaderTextSize = 2131034114;
            
            // aapt resource value: 0x7f050003
            public const int SmallTextSize = 2131034115;
            
            // aapt resource value: 0x7f050004
            public const int StandardTextViewStyle = 2131034116;
            
            static Style() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
    }
}
#pragma warning restore 1591

namespace Belrario.Driver.Core.Resources
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Strings
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal Strings()
        {
        }

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((Strings.resourceMan == null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Class3", typeof(Strings).Assembly);
                    Strings.resourceMan = temp;
                }
                return Strings.resourceMan;
            }
        }

        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return Strings.resourceCulture;
            }
            set
            {
                Strings.resourceCulture = value;
            }
        }

        internal static string FilteCount
        {
            get { return Strings.ResourceManager.GetString("FilteCount", resourceCulture); }
        }

        internal static string ID1
        {
            get { return Strings.ResourceManager.GetString("ID1", resourceCulture); }
        }

        internal static string ID10
        {
            get { return Strings.ResourceManager.GetString("ID10", resourceCulture); }
        }

        internal static string ID100
        {
            get { return Strings.ResourceManager.GetString("ID100", resourceCulture); }
        }

        internal static string ID101
        {
            get { return Strings.ResourceManager.GetString("ID101", resourceCulture); }
        }

        internal static string ID102
        {
            get { return Strings.ResourceManager.GetString("ID102", resourceCulture); }
        }

        internal static string ID103
        {
            get { return Strings.ResourceManager.GetString("ID103", resourceCulture); }
        }

        internal static string ID104
        {
            get { return Strings.ResourceManager.GetString("ID104", resourceCulture); }
        }

        internal static string ID105
        {
            get { return Strings.ResourceManager.GetString("ID105", resourceCulture); }
        }

        internal static string ID106
        {
            get { return Strings.ResourceManager.GetString("ID106", resourceCulture); }
        }

        internal static string ID107
        {
            get { return Strings.ResourceManager.GetString("ID107", resourceCulture); }
        }

        internal static string ID108
        {
            get { return Strings.ResourceManager.GetString("ID108", resourceCulture); }
        }

        internal static string ID109
        {
            get { return Strings.ResourceManager.GetString("ID109", resourceCulture); }
        }

        internal static string ID11
        {
            get { return Strings.ResourceManager.GetString("ID11", resourceCulture); }
        }

        internal static string ID110
        {
            get { return Strings.ResourceManager.GetString("ID110", resourceCulture); }
        }

        internal static string ID111
        {
            get { return Strings.ResourceManager.GetString("ID111", resourceCulture); }
        }

        internal static string ID112
        {
            get { return Strings.ResourceManager.GetString("ID112", resourceCulture); }
        }

        internal static string ID113
        {
            get { return Strings.ResourceManager.GetString("ID113", resourceCulture); }
        }

        internal static string ID114
        {
            get { return Strings.ResourceManager.GetString("ID114", resourceCulture); }
        }

        internal static string ID115
        {
            get { return Strings.ResourceManager.GetString("ID115", resourceCulture); }
        }

        internal static string ID116
        {
            get { return Strings.ResourceManager.GetString("ID116", resourceCulture); }
        }

        internal static string ID117
        {
            get { return Strings.ResourceManager.GetString("ID117", resourceCulture); }
        }

        internal static string ID118
        {
            get { return Strings.ResourceManager.GetString("ID118", resourceCulture); }
        }

        internal static string ID119
        {
            get { return Strings.ResourceManager.GetString("ID119", resourceCulture); }
        }

        internal static string ID12
        {
            get { return Strings.ResourceManager.GetString("ID12", resourceCulture); }
        }

        internal static string ID120
        {
            get { return Strings.ResourceManager.GetString("ID120", resourceCulture); }
        }

        internal static string ID121
        {
            get { return Strings.ResourceManager.GetString("ID121", resourceCulture); }
        }

        internal static string ID122
        {
            get { return Strings.ResourceManager.GetString("ID122", resourceCulture); }
        }

        internal static string ID123
        {
            get { return Strings.ResourceManager.GetString("ID123", resourceCulture); }
        }

        internal static string ID124
        {
            get { return Strings.ResourceManager.GetString("ID124", resourceCulture); }
        }

        internal static string ID125
        {
            get { return Strings.ResourceManager.GetString("ID125", resourceCulture); }
        }

        internal static string ID126
        {
            get { return Strings.ResourceManager.GetString("ID126", resourceCulture); }
        }

        internal static string ID127
        {
            get { return Strings.ResourceManager.GetString("ID127", resourceCulture); }
        }

        internal static string ID128
        {
            get { return Strings.ResourceManager.GetString("ID128", resourceCulture); }
        }

        internal static string ID129
        {
            get { return Strings.ResourceManager.GetString("ID129", resourceCulture); }
        }

        internal static string ID13
        {
            get { return Strings.ResourceManager.GetString("ID13", resourceCulture); }
        }

        internal static string ID130
        {
            get { return Strings.ResourceManager.GetString("ID130", resourceCulture); }
        }

        internal static string ID131
        {
            get { return Strings.ResourceManager.GetString("ID131", resourceCulture); }
        }

        internal static string ID132
        {
            get { return Strings.ResourceManager.GetString("ID132", resourceCulture); }
        }

        internal static string ID133
        {
            get { return Strings.ResourceManager.GetString("ID133", resourceCulture); }
        }

        internal static string ID134
        {
            get { return Strings.ResourceManager.GetString("ID134", resourceCulture); }
        }

        internal static string ID135
        {
            get { return Strings.ResourceManager.GetString("ID135", resourceCulture); }
        }

        internal static string ID136
        {
            get { return Strings.ResourceManager.GetString("ID136", resourceCulture); }
        }

        internal static string ID137
        {
            get { return Strings.ResourceManager.GetString("ID137", resourceCulture); }
        }

        internal static string ID138
        {
            get { return Strings.ResourceManager.GetString("ID138", resourceCulture); }
        }

        internal static string ID139
        {
            get { return Strings.ResourceManager.GetString("ID139", resourceCulture); }
        }

        internal static string ID14
        {
            get { return Strings.ResourceManager.GetString("ID14", resourceCulture); }
        }

        internal static string ID140
        {
            get { return Strings.ResourceManager.GetString("ID140", resourceCulture); }
        }

        internal static string ID141
        {
            get { return Strings.ResourceManager.GetString("ID141", resourceCulture); }
        }

        internal static string ID142
        {
            get { return Strings.ResourceManager.GetString("ID142", resourceCulture); }
        }

        internal static string ID143
        {
            get { return Strings.ResourceManager.GetString("ID143", resourceCulture); }
        }

        internal static string ID144
        {
            get { return Strings.ResourceManager.GetString("ID144", resourceCulture); }
        }

        internal static string ID145
        {
            get { return Strings.ResourceManager.GetString("ID145", resourceCulture); }
        }

        internal static string ID146
        {
            get { return Strings.ResourceManager.GetString("ID146", resourceCulture); }
        }

        internal static string ID147
        {
            get { return Strings.ResourceManager.GetString("ID147", resourceCulture); }
        }

        internal static string ID148
        {
            get { return Strings.ResourceManager.GetString("ID148", resourceCulture); }
        }

        internal static string ID149
        {
            get { return Strings.ResourceManager.GetString("ID149", resourceCulture); }
        }

        internal static string ID15
        {
            get { return Strings.ResourceManager.GetString("ID15", resourceCulture); }
        }

        internal static string ID150
        {
            get { return Strings.ResourceManager.GetString("ID150", resourceCulture); }
        }

        internal static string ID151
        {
            get { return Strings.ResourceManager.GetString("ID151", resourceCulture); }
        }

        internal static string ID152
        {
            get { return Strings.ResourceManager.GetString("ID152", resourceCulture); }
        }

        internal static string ID153
        {
            get { return Strings.ResourceManager.GetString("ID153", resourceCulture); }
        }

        internal static string ID154
        {
            get { return Strings.ResourceManager.GetString("ID154", resourceCulture); }
        }

        internal static string ID155
        {
            get { return Strings.ResourceManager.GetString("ID155", resourceCulture); }
        }

        internal static string ID156
        {
            get { return Strings.ResourceManager.GetString("ID156", resourceCulture); }
        }

        internal static string ID157
        {
            get { return Strings.ResourceManager.GetString("ID157", resourceCulture); }
        }

        internal static string ID158
        {
            get { return Strings.ResourceManager.GetString("ID158", resourceCulture); }
        }

        internal static string ID159
        {
            get { return Strings.ResourceManager.GetString("ID159", resourceCulture); }
        }

        internal static string ID16
        {
            get { return Strings.ResourceManager.GetString("ID16", resourceCulture); }
        }

        internal static string ID160
        {
            get { return Strings.ResourceManager.GetString("ID160", resourceCulture); }
        }

        internal static string ID161
        {
            get { return Strings.ResourceManager.GetString("ID161", resourceCulture); }
        }

        internal static string ID162
        {
            get { return Strings.ResourceManager.GetString("ID162", resourceCulture); }
        }

        internal static string ID163
        {
            get { return Strings.ResourceManager.GetString("ID163", resourceCulture); }
        }

        internal static string ID164
        {
            get { return Strings.ResourceManager.GetString("ID164", resourceCulture); }
        }

        internal static string ID165
        {
            get { return Strings.ResourceManager.GetString("ID165", resourceCulture); }
        }

        internal static string ID166
        {
            get { return Strings.ResourceManager.GetString("ID166", resourceCulture); }
        }

        internal static string ID167
        {
            get { return Strings.ResourceManager.GetString("ID167", resourceCulture); }
        }

        internal static string ID17
        {
            get { return Strings.ResourceManager.GetString("ID17", resourceCulture); }
        }

        internal static string ID18
        {
            get { return Strings.ResourceManager.GetString("ID18", resourceCulture); }
        }

        internal static string ID19
        {
            get { return Strings.ResourceManager.GetString("ID19", resourceCulture); }
        }

        internal static string ID2
        {
            get { return Strings.ResourceManager.GetString("ID2", resourceCulture); }
        }

        internal static string ID20
        {
            get { return Strings.ResourceManager.GetString("ID20", resourceCulture); }
        }

        internal static string ID21
        {
            get { return Strings.ResourceManager.GetString("ID21", resourceCulture); }
        }

        internal static string ID22
        {
            get { return Strings.ResourceManager.GetString("ID22", resourceCulture); }
        }

        internal static string ID23
        {
            get { return Strings.ResourceManager.GetString("ID23", resourceCulture); }
        }

        internal static string ID24
        {
            get { return Strings.ResourceManager.GetString("ID24", resourceCulture); }
        }

        internal static string ID25
        {
            get { return Strings.ResourceManager.GetString("ID25", resourceCulture); }
        }

        internal static string ID26
        {
            get { return Strings.ResourceManager.GetString("ID26", resourceCulture); }
        }

        internal static string ID27
        {
            get { return Strings.ResourceManager.GetString("ID27", resourceCulture); }
        }

        internal static string ID28
        {
            get { return Strings.ResourceManager.GetString("ID28", resourceCulture); }
        }

        internal static string ID29
        {
            get { return Strings.ResourceManager.GetString("ID29", resourceCulture); }
        }

        internal static string ID3
        {
            get { return Strings.ResourceManager.GetString("ID3", resourceCulture); }
        }

        internal static string ID30
        {
            get { return Strings.ResourceManager.GetString("ID30", resourceCulture); }
        }

        internal static string ID31
        {
            get { return Strings.ResourceManager.GetString("ID31", resourceCulture); }
        }

        internal static string ID32
        {
            get { return Strings.ResourceManager.GetString("ID32", resourceCulture); }
        }

        internal static string ID33
        {
            get { return Strings.ResourceManager.GetString("ID33", resourceCulture); }
        }

        internal static string ID34
        {
            get { return Strings.ResourceManager.GetString("ID34", resourceCulture); }
        }

        internal static string ID35
        {
            get { return Strings.ResourceManager.GetString("ID35", resourceCulture); }
        }

        internal static string ID36
        {
            get { return Strings.ResourceManager.GetString("ID36", resourceCulture); }
        }

        internal static string ID37
        {
            get { return Strings.ResourceManager.GetString("ID37", resourceCulture); }
        }

        internal static string ID38
        {
            get { return Strings.ResourceManager.GetString("ID38", resourceCulture); }
        }

        internal static string ID39
        {
            get { return Strings.ResourceManager.GetString("ID39", resourceCulture); }
        }

        internal static string ID4
        {
            get { return Strings.ResourceManager.GetString("ID4", resourceCulture); }
        }

        internal static string ID40
        {
            get { return Strings.ResourceManager.GetString("ID40", resourceCulture); }
        }

        internal static string ID41
        {
            get { return Strings.ResourceManager.GetString("ID41", resourceCulture); }
        }

        internal static string ID42
        {
            get { return Strings.ResourceManager.GetString("ID42", resourceCulture); }
        }

        internal static string ID43
        {
            get { return Strings.ResourceManager.GetString("ID43", resourceCulture); }
        }

        internal static string ID44
        {
            get { return Strings.ResourceManager.GetString("ID44", resourceCulture); }
        }

        internal static string ID45
        {
            get { return Strings.ResourceManager.GetString("ID45", resourceCulture); }
        }

        internal static string ID46
        {
            get { return Strings.ResourceManager.GetString("ID46", resourceCulture); }
        }

        internal static string ID47
        {
            get { return Strings.ResourceManager.GetString("ID47", resourceCulture); }
        }

        internal static string ID48
        {
            get { return Strings.ResourceManager.GetString("ID48", resourceCulture); }
        }

        internal static string ID49
        {
            get { return Strings.ResourceManager.GetString("ID49", resourceCulture); }
        }

        internal static string ID5
        {
            get { return Strings.ResourceManager.GetString("ID5", resourceCulture); }
        }

        internal static string ID50
        {
            get { return Strings.ResourceManager.GetString("ID50", resourceCulture); }
        }

        internal static string ID51
        {
            get { return Strings.ResourceManager.GetString("ID51", resourceCulture); }
        }

        internal static string ID52
        {
            get { return Strings.ResourceManager.GetString("ID52", resourceCulture); }
        }

        internal static string ID53
        {
            get { return Strings.ResourceManager.GetString("ID53", resourceCulture); }
        }

        internal static string ID54
        {
            get { return Strings.ResourceManager.GetString("ID54", resourceCulture); }
        }

        internal static string ID55
        {
            get { return Strings.ResourceManager.GetString("ID55", resourceCulture); }
        }

        internal static string ID56
        {
            get { return Strings.ResourceManager.GetString("ID56", resourceCulture); }
        }

        internal static string ID57
        {
            get { return Strings.ResourceManager.GetString("ID57", resourceCulture); }
        }

        internal static string ID58
        {
            get { return Strings.ResourceManager.GetString("ID58", resourceCulture); }
        }

        internal static string ID59
        {
            get { return Strings.ResourceManager.GetString("ID59", resourceCulture); }
        }

        internal static string ID6
        {
            get { return Strings.ResourceManager.GetString("ID6", resourceCulture); }
        }

        internal static string ID60
        {
            get { return Strings.ResourceManager.GetString("ID60", resourceCulture); }
        }

        internal static string ID61
        {
            get { return Strings.ResourceManager.GetString("ID61", resourceCulture); }
        }

        internal static string ID62
        {
            get { return Strings.ResourceManager.GetString("ID62", resourceCulture); }
        }

        internal static string ID63
        {
            get { return Strings.ResourceManager.GetString("ID63", resourceCulture); }
        }

        internal static string ID64
        {
            get { return Strings.ResourceManager.GetString("ID64", resourceCulture); }
        }

        internal static string ID65
        {
            get { return Strings.ResourceManager.GetString("ID65", resourceCulture); }
        }

        internal static string ID66
        {
            get { return Strings.ResourceManager.GetString("ID66", resourceCulture); }
        }

        internal static string ID67
        {
            get { return Strings.ResourceManager.GetString("ID67", resourceCulture); }
        }

        internal static string ID68
        {
            get { return Strings.ResourceManager.GetString("ID68", resourceCulture); }
        }

        internal static string ID69
        {
            get { return Strings.ResourceManager.GetString("ID69", resourceCulture); }
        }

        internal static string ID7
        {
            get { return Strings.ResourceManager.GetString("ID7", resourceCulture); }
        }

        internal static string ID70
        {
            get { return Strings.ResourceManager.GetString("ID70", resourceCulture); }
        }

        internal static string ID71
        {
            get { return Strings.ResourceManager.GetString("ID71", resourceCulture); }
        }

        internal static string ID72
        {
            get { return Strings.ResourceManager.GetString("ID72", resourceCulture); }
        }

        internal static string ID73
        {
            get { return Strings.ResourceManager.GetString("ID73", resourceCulture); }
        }

        internal static string ID74
        {
            get { return Strings.ResourceManager.GetString("ID74", resourceCulture); }
        }

        internal static string ID75
        {
            get { return Strings.ResourceManager.GetString("ID75", resourceCulture); }
        }

        internal static string ID76
        {
            get { return Strings.ResourceManager.GetString("ID76", resourceCulture); }
        }

        internal static string ID77
        {
            get { return Strings.ResourceManager.GetString("ID77", resourceCulture); }
        }

        internal static string ID78
        {
            get { return Strings.ResourceManager.GetString("ID78", resourceCulture); }
        }

        internal static string ID79
        {
            get { return Strings.ResourceManager.GetString("ID79", resourceCulture); }
        }

        internal static string ID8
        {
            get { return Strings.ResourceManager.GetString("ID8", resourceCulture); }
        }

        internal static string ID80
        {
            get { return Strings.ResourceManager.GetString("ID80", resourceCulture); }
        }

        internal static string ID81
        {
            get { return Strings.ResourceManager.GetString("ID81", resourceCulture); }
        }

        internal static string ID82
        {
            get { return Strings.ResourceManager.GetString("ID82", resourceCulture); }
        }

        internal static string ID83
        {
            get { return Strings.ResourceManager.GetString("ID83", resourceCulture); }
        }

        internal static string ID84
        {
            get { return Strings.ResourceManager.GetString("ID84", resourceCulture); }
        }

        internal static string ID85
        {
            get { return Strings.ResourceManager.GetString("ID85", resourceCulture); }
        }

        internal static string ID86
        {
            get { return Strings.ResourceManager.GetString("ID86", resourceCulture); }
        }

        internal static string ID87
        {
            get { return Strings.ResourceManager.GetString("ID87", resourceCulture); }
        }

        internal static string ID88
        {
            get { return Strings.ResourceManager.GetString("ID88", resourceCulture); }
        }

        internal static string ID89
        {
            get { return Strings.ResourceManager.GetString("ID89", resourceCulture); }
        }

        internal static string ID9
        {
            get { return Strings.ResourceManager.GetString("ID9", resourceCulture); }
        }

        internal static string ID90
        {
            get { return Strings.ResourceManager.GetString("ID90", resourceCulture); }
        }

        internal static string ID91
        {
            get { return Strings.ResourceManager.GetString("ID91", resourceCulture); }
        }

        internal static string ID92
        {
            get { return Strings.ResourceManager.GetString("ID92", resourceCulture); }
        }

        internal static string ID93
        {
            get { return Strings.ResourceManager.GetString("ID93", resourceCulture); }
        }

        internal static string ID94
        {
            get { return Strings.ResourceManager.GetString("ID94", resourceCulture); }
        }

        internal static string ID95
        {
            get { return Strings.ResourceManager.GetString("ID95", resourceCulture); }
        }

        internal static string ID96
        {
            get { return Strings.ResourceManager.GetString("ID96", resourceCulture); }
        }

        internal static string ID97
        {
            get { return Strings.ResourceManager.GetString("ID97", resourceCulture); }
        }

        internal static string ID98
        {
            get { return Strings.ResourceManager.GetString("ID98", resourceCulture); }
        }

        internal static string ID99
        {
            get { return Strings.ResourceManager.GetString("ID99", resourceCulture); }
        }
    }
}

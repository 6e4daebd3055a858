// Stand-in for the NITGEN fingerprint reader and its NBioBSP SDK (a device). Only the members
// that GarvoLin calls. The reader counts as connected when the setting "NBIOBSP_DEDO" (the
// program's appSettings, or when that is empty the environment variable of the same name) names a file that exists:
// that file holds the template of the finger on the reader, and Verify compares it, byte for
// byte, with the stored FIR data.
using System;
using System.Configuration;
using System.IO;
using System.Linq;

namespace NITGEN.SDK.NBioBSP
{
    public class NBioAPI
    {
        public const string SettingDedo = "NBIOBSP_DEDO";

        private bool aberto;

        public class Error
        {
            public const uint NONE = 0;
            public const uint DEVICE_NOT_OPENED = 0x0101;
            public const uint DEVICE_OPEN_FAIL = 0x0102;
            public const uint CAPTURE_FAIL = 0x0201;
        }

        public class Type
        {
            public class DEVICE_ID
            {
                public const short AUTO = 0x00FF;
            }

            public class TIMEOUT
            {
                public const int DEFAULT = -1;
            }

            public class WINDOW_STYLE
            {
                public const uint POPUP = 0;
            }

            public class WINDOW_OPTION_2
            {
                public byte[] FPForeColor = new byte[3];
                public byte[] FPBackColor = new byte[3];
            }

            public class WINDOW_OPTION
            {
                public uint WindowStyle;
                public WINDOW_OPTION_2 Option2;
            }

            public class FIR_HEADER
            {
                public uint Length;
                public uint DataLength;
                public ushort Version;
                public ushort DataType;
                public ushort Purpose;
                public ushort Quality;
                public uint Reserved;
            }

            public class FIR
            {
                public ushort Format;
                public FIR_HEADER Header;
                public byte[] Data;
            }

            public class FIR_PAYLOAD { }

            public class HFIR { }
        }

        public class Export
        {
            public Export(NBioAPI nbioApi) { }
        }

        private static string ArquivoDedo()
        {
            string arquivo = ConfigurationManager.AppSettings[SettingDedo];
            return string.IsNullOrEmpty(arquivo) ? Environment.GetEnvironmentVariable(SettingDedo) : arquivo;
        }

        public uint OpenDevice(short deviceId)
        {
            string arquivo = ArquivoDedo();
            aberto = !string.IsNullOrEmpty(arquivo) && File.Exists(arquivo);
            return aberto ? Error.NONE : Error.DEVICE_OPEN_FAIL;
        }

        public uint CloseDevice(short deviceId)
        {
            if (!aberto) return Error.DEVICE_NOT_OPENED;
            aberto = false;
            return Error.NONE;
        }

        /// <summary>Reads the finger on the reader and tells whether it matches the stored template.</summary>
        public uint Verify(Type.FIR storedTemplate, out bool result, Type.FIR_PAYLOAD payload, int timeout, Type.HFIR auditData, Type.WINDOW_OPTION windowOption)
        {
            result = false;
            if (!aberto) return Error.DEVICE_NOT_OPENED;

            string arquivo = ArquivoDedo();
            if (!File.Exists(arquivo)) return Error.CAPTURE_FAIL;

            byte[] dedo = File.ReadAllBytes(arquivo);
            result = storedTemplate?.Data != null && dedo.SequenceEqual(storedTemplate.Data);
            return Error.NONE;
        }
    }
}

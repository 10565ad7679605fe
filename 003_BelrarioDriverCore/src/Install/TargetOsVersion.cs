/*
 * Models one OS-specific variant of an INF model section. It is identified by the decoration text
 * after the model name (RawText) and its parsed architecture and version parts, and it holds the
 * devices listed for that variant. CombTargetOsVersion builds a display name from the parts,
 * GetModelSectionName rebuilds the section name, and Merge and CloneDeviceList combine or copy
 * device lists. An instance links back to its parent Model, and Remove deletes it from that
 * model's OsVersionList.
 */
using System.Collections.Generic;
using System.Text;

namespace Belrario.Driver.Core.Install
{
    /// <summary>
    /// 模型列表的操作系统版本
    /// </summary>
    public class TargetOsVersion
    {
        #region 公开属性及方法

        /// <summary>
        /// 操作系统版本名
        /// </summary>
        public string Name; //由CombTargetOsVersion生成

        /// <summary>
        /// Inf文件中的值。如果原始值为空，则此值为空字符串("")，而不是null。
        /// </summary>
        public string RawText; //(例如：NT，NTx86，NTamd64.0，NTamd64.6.0）

        /// <summary>
        /// 芯片架构 x86,amd64...
        /// </summary>
        public string Architecture;

        /// <summary>
        /// 操作系统版本的主要版本，例如5
        /// </summary>
        public string OSMajorVersion;

        /// <summary>
        /// 操作系统版本的次要版本，例如1
        /// </summary>
        public string OSMinorVersion;

        public string ProductType;
        public string SuiteMask;

        /// <summary>
        /// 该操作系统版本的设备列表
        /// </summary>
        public IList<Device> DeviceList;

        /// <summary>
        /// 该模型的父对象
        /// </summary>
        public Model ParentModel;

        /// <summary>
        /// 获取此操作系统版本中是否有设备
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return this.DeviceList.Count == 0;
            }
        }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public TargetOsVersion()
        {
            // All text fields start as empty strings, so Name is computed from three empty parts
            // and is '(Blank)' here. It is not recomputed when the fields are set later.
            this.RawText = string.Empty;
            this.Architecture = string.Empty;
            this.OSMajorVersion = string.Empty;
            this.OSMinorVersion = string.Empty;
            this.ProductType = string.Empty;
            this.SuiteMask = string.Empty;
            this.DeviceList = new List<Device>();
            Name = CombTargetOsVersion(Architecture, OSMajorVersion, OSMinorVersion);
        }

        /// <summary>
        /// 构造函数的重载
        /// </summary>
        /// <param name="parentModel">模型对象</param>
        public TargetOsVersion(Model parentModel)
            : this()
        {
            // The parameterless constructor leaves ParentModel null, and both GetModelSectionName
            // and Remove need it to be set.
            this.ParentModel = parentModel;
        }

        /// <summary>
        /// 判断此操作系统版本是否为标准版本，即是否是"NT" 加上 Architecture、OSMajorVersion、OSMinorVersion三个属性
        /// </summary>
        /// <returns>是标准版本返回true，否则返回false</returns>
        public bool IsStandard()
        {
            bool isStandard = true; //设为标准版本
            // The parts are compared with string.Empty, so only empty strings count as missing; a
            // null part is treated as present.
            if (this.Architecture == string.Empty || this.OSMajorVersion == string.Empty || this.OSMinorVersion == string.Empty)
            {
                isStandard = false;
            }
            return isStandard;
        }

        public static readonly string BlankOsVersion = "(Blank)";

        /// <summary>
        /// 将三者组装成平台名："NTx86"、"NT"、"NT.5.1"等
        /// </summary>
        /// <param name="architecture">芯片架构 x86,amd64...</param>
        /// <param name="major">主版本</param>
        /// <param name="minor">次版本</param>
        /// <returns>平台名字符串</returns>
        public static string CombTargetOsVersion(string architecture, string major, string minor)
        {
            // Examples: ('', '', '') gives '(Blank)'; ('', '5', '1') gives 'NTx86.5.1', because an
            // empty architecture becomes x86; ('amd64', '6', '') gives 'NTamd64.6'.
            if (string.IsNullOrEmpty(architecture) && string.IsNullOrEmpty(major) && string.IsNullOrEmpty(minor))
            {
                return BlankOsVersion;
            }

            StringBuilder str = new StringBuilder("NT");

            // Null is not replaced here, and appending null adds nothing, so (null, '5', '') gives
            // 'NT.5'.
            if (architecture == string.Empty)
            {
                architecture = DefaultArchitecture;
            }

            str.Append(architecture);
            if (major != string.Empty)
            {
                str.AppendFormat(".{0}", major);
            }

            if (minor != string.Empty)
            {
                str.AppendFormat(".{0}", minor);
            }

            return str.ToString();
        }

        public static readonly string DefaultArchitecture = "x86";
        public static readonly string Architecture32 = "x86";
        public static readonly string Architecture64 = "amd64";

        /// <summary>
        /// 获取此操作系统版本对象对应的在Inf文件中的节名，而不论此节名是否存在
        /// </summary>
        /// <returns>节名</returns>
        public string GetModelSectionName()
        {
            // An empty RawText means the undecorated section, so the model name alone is returned.
            // Otherwise, for model 'Models' and RawText 'NTamd64', the result is 'Models.NTamd64'.
            if (this.RawText != string.Empty)
            {
                return this.ParentModel.Name + "." + this.RawText;
            }

            return this.ParentModel.Name;
        }

        /// <summary>
        /// 克隆设备列表
        /// </summary>
        /// <returns>克隆后的新设备列表</returns>
        public IList<Device> CloneDeviceList()
        {
            IList<Device> cloneList = new List<Device>();
            foreach (Device device in this.DeviceList)
            {
                // The new list holds the objects returned by each device's Clone, not the original
                // devices.
                cloneList.Add((Device)device.Clone());
            }
            return cloneList;
        }

        /// <summary>
        /// 将操作系统版本对象合并到此操作系统版本
        /// </summary>
        /// <param name="osVersionFrom">操作系统版本对象</param>
        public void Merge(TargetOsVersion osVersionFrom)
        {
            // Devices are added by reference, not cloned, so both versions then share them. A
            // device counts as present when both HardwareId and CompatibleId are equal by ==.
            // Because the check runs against the growing list, a duplicate inside osVersionFrom is
            // added only once.
            foreach (Device device in osVersionFrom.DeviceList)
            {
                if (!HaveDevice(device)) //如果本操作系统版本中无此设备
                {
                    this.DeviceList.Add(device); //则将此设备添加到本操作系统版本
                }
            }
        }

        private bool HaveDevice(Device device)
        {
            foreach (Device device1 in this.DeviceList)
            {
                if (device.HardwareId == device1.HardwareId && device.CompatibleId== device1.CompatibleId)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region 所属于的列表操作

        /// <summary>
        /// 从模型列表中移除当前操作系统版本
        /// </summary>
        public void Remove()
        {
            // Only detaches this object from its parent's list; ParentModel itself still points to
            // the model.
            this.ParentModel.OsVersionList.Remove(this);
        }
        #endregion
    }
}

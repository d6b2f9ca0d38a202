using System;

namespace UpdateApp
{
    /// <summary>
    /// 软件更新参数
    /// </summary>
    [Serializable]
    public class UpdateModel
    {
        /// <summary>
        /// 文件名称
        /// </summary>
        public string NameOfSoftware { get; set; }
        /// <summary>
        /// 下载地址
        /// </summary>
        public string DownloadLink { get; set; }
        /// <summary>
        /// 文件保存位置（包含文件名称）
        /// </summary>
        public string SoftwareSavePath { get; set; }
        /// <summary>
        /// 升级是否成功要检测的主体程序名称，
        /// </summary>
        public string UpdateEXE { get; set; }
        /// <summary> 旧版本号 </summary>
        public string OldSoftwareVersionNumber { get; set; }
        /// <summary> 新版本号 </summary>
        public string NewSoftwareVersionNumber { get; set; }

        /// <summary>
        /// 是否要更新
        /// </summary>
        public bool IsUpdate { get; set; }

        /// <summary>
        /// 启动传递的参数
        /// </summary>
        public string 启动传递的参数 { get; set; }
    }
}

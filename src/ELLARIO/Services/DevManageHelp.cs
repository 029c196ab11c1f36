/*
 * Records a heartbeat for a cached data service: it refreshes the service's last-active time and
 * starts a new online period after a long gap.
 */
using ELLARIO.Domain.Entities;
using ELLARIO.Domain.ViewModels;
using ELLARIO.Services.Cache;
using Newtonsoft.Json;
using System;
using System.Security.Cryptography;
using System.Web;

namespace ELLARIO.Services
{
    /// <summary>
    /// 设备管理帮助类
    /// </summary>
    public class DevManageHelp
    {
        /// <summary>
        /// 设备服务心跳处理
        /// </summary>
        /// <param name="sID"></param>
        public static void UdpDevServiceHandle(int sID) {

            TBL_UTS_Manage_DataServiceList ds = CacheHelp.GetHashService(sID);
            if (ds != null)
            {
                DateTime currentDateTime = DateTime.Now;
                // A gap over 30 seconds, such as a last heartbeat 40 s ago, resets the online
                // time. A null last-active time counts as no gap, so that heartbeat leaves the
                // online time unchanged.
                if ((currentDateTime - (ds.ServiceLastActiveDateTime ?? currentDateTime)).TotalSeconds > 30)
                {
                    ds.ServiceOnlineDateTime = currentDateTime;
                }
                ds.ServiceLastActiveDateTime = currentDateTime;
                CacheHelp.SetHashService(ds);
            }
        }
    }
    

}

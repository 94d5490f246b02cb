/*
 * Defines eight room remark types, each a SysType created once with a fixed code from 0 to 7. Each
 * name is re-read from the localizer on every access, so it follows the current culture. Items
 * gathers them for listing. GetRemark goes the other way, turning a displayed name back into the
 * property name, which is also its localization key.
 */
using Furion.DependencyInjection;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Furion.Localization;
using Domain.Shared;
using Z.ExtensionMethods.VB;
namespace ObdaNo.Domain.Shared
{
    /// <summary>
    /// 房间备注类型定义
    /// </summary>
    public class RoomRemark : ISingleton
    {
        /// <summary>
        /// Each read builds a new list, but its elements are the cached instances. Reading it also
        /// refreshes every TypeName to the current culture, in code order 0 through 7.
        /// </summary>
        public List<SysType> Items => new() {
           Quiet, Window, Quiet_And_Window, Window_Near_Garden, Computer, Air_Conditioning ,Air_Conditioning_And_Computer  ,Without_Windows
           };

        /// <summary>
        /// 安静(RM_TYPE_QUIET = 0;)
        /// </summary>
       [AllowNull]
        public SysType Quiet
        {
            // The object is created on the first read and keeps TypeCode 0. TypeName is reassigned
            // on every read, so anyone holding this object sees the name change after a culture
            // switch.
            get { 
                field ??= new() { TypeCode = 0 };
                field.TypeName = L.Text["Quiet"];
                return field; 
            }
        }
        
        /// <summary>
        /// 有窗(RM_TYPE_WINDOW = 1;)
        /// </summary>
       [AllowNull]
        public SysType Window
        {
            get { 
                field ??= new() { TypeCode = 1 };
                field.TypeName = L.Text["Window"];
                return field; 
            }
        }  
        
        /// <summary>
        /// 安静有窗(RM_TYPE_QUIET_AND_WINDOW  = 2;)
        /// </summary>
       [AllowNull]
        public SysType Quiet_And_Window
        {
            get { 
                field ??= new() { TypeCode = 2 };
                field.TypeName = L.Text["Quiet_And_Window"];
                return field; 
            }
        }  
        
        /// <summary>
        /// 窗外有花园(RM_TYPE_WINDOW_NEAR_GARDEN  = 3;)
        /// </summary>
       [AllowNull]
        public SysType Window_Near_Garden
        {
            get { 
                field ??= new() { TypeCode = 3 };
                field.TypeName = L.Text["Window_Near_Garden"];
                return field; 
            }
        }  
        
        /// <summary>
        /// 装有电脑(RM_TYPE_COMPUTER = 4;)
        /// </summary>
       [AllowNull]
        public SysType Computer
        {
            get { 
                field ??= new() { TypeCode = 4 };
                field.TypeName = L.Text["Computer"];
                return field; 
            }
        }
        
        /// <summary>
        /// 有空调(RM_TYPE_AIR_CONDITIONING = 5;)
        /// </summary>
       [AllowNull]
        public SysType Air_Conditioning
        {
            get { 
                field ??= new() { TypeCode = 5 };
                field.TypeName = L.Text["Air_Conditioning"];
                return field; 
            }
        } 
        
        /// <summary>
        /// 有空调及电脑(RM_TYPE_AIR_CONDITIONING_AND_COMPUTER = 6;)
        /// </summary>
       [AllowNull]
        public SysType Air_Conditioning_And_Computer
        {
            get { 
                field ??= new() { TypeCode = 6 };
                field.TypeName = L.Text["Air_Conditioning_And_Computer"];
                return field; 
            }
        } 
        
        /// <summary>
        /// 无窗(RM_TYPE_WITHOUT_WINDOW = 7;)
        /// </summary>
       [AllowNull]
        public SysType Without_Windows
        {
            get { 
                field ??= new() { TypeCode = 7 };
                field.TypeName = L.Text["Without_Windows"];
                return field; 
            }
        }  
    }
    public static class RoomRemarkExtension
    {
        /// <summary>
        /// 获取房间备注
        /// </summary>
        public static string GetRemark(this IEnumerable<SysType> remarks, string inputRemark)
        {
            // A null sequence or a null or empty input skips the search, and the method returns
            // the input with null turned into an empty string.
            if (remarks != null && inputRemark.IsNullOrEmpty() == false)
            foreach (var item in remarks)
            {
               // This is an exact, case-sensitive match against each name as last localized. The
               // first match with a code from 0 to 7 wins; a match with any other code falls
               // through the switch and the search goes on.
               if(item.TypeName == inputRemark)
                {
                    // For example, with Items read under the current culture and inputRemark equal
                    // to Window's localized text, the match has code 1 and the result is "Window".
                    switch (item.TypeCode)
                    {
                        case 0:
                            return nameof(RoomRemark.Quiet);
                        case 1:
                            return nameof(RoomRemark.Window);
                        case 2:
                            return nameof(RoomRemark.Quiet_And_Window);
                        case 3:
                            return nameof(RoomRemark.Window_Near_Garden);
                        case 4:
                            return nameof(RoomRemark.Computer);
                        case 5:
                            return nameof(RoomRemark.Air_Conditioning);
                        case 6:
                            return nameof(RoomRemark.Air_Conditioning_And_Computer);
                        case 7:
                            return nameof(RoomRemark.Without_Windows);
                    }
                }    
            }
            // Reached when nothing matched, so unknown text passes through unchanged.
            return inputRemark??"";
        }
    }
}

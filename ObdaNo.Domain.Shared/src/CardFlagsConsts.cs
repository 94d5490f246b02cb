namespace ObdaNo.Domain.Shared
{
    /// <summary>
    /// These are bit masks meant to be combined with OR and tested with AND.
    /// </summary>
    public class CardFlagsConsts
    {

        #region ---卡标志位---


        ///<summary>
        ///是否启用备用开锁功能
        ///</summary>
        public const int CF_BACK_LOCK_EN = 0x0001;

        ///<summary>
        ///启用卡通道模式
        ///</summary>
        public const int CF_CHANNEL_MODE = 0x0002;

        ///<summary>
        ///启用特权卡功能 （卡片权限管理）
        ///</summary>
        public const int CF_PRIVILEGE_EN = 0x0004;

        ///<summary>
        ///禁止开锁时插入房卡
        ///</summary>
        public const int CF_NO_REPLACE = 0x0008;

        ///<summary>
        ///导入入住信息
        ///</summary>
        public const int CF_IMPORT_ROOM = 0x0010;

        ///<summary>
        ///管理卡只开一次
        ///</summary>
        public const int CF_OPEN_ONCE = 0x0020;

        ///<summary>
        ///今天新开卡
        ///</summary>
        public const int CF_NEW_CARD = 0x0040;

        ///<summary>
        ///开启自动挂失功能
        ///</summary>
        public const int CF_AUTO_LOST_EN = 0x0080;

        #endregion

        #region ---卡标志扩展---

        #region 房卡标志

        ///<summary>
        ///退房仅对客人
        ///</summary>
        public const int CF_CHECKOUT_GUEST_ONLY = 0x0010;

        ///<summary>
        ///退房仅对员工
        ///</summary>
        public const int CF_CHECKOUT_STAFF_ONLY = 0x0020;

        ///<summary>
        ///整栋
        ///</summary>
        public const int CF_WHOLE_BUILDING = 0x0040;

        ///<summary>
        ///整间
        ///</summary>
        public const int CF_WHOLE_HOTEL = 0x0080;

        #endregion

        #region 公共标志

        ///<summary>
        ///判断房卡入住日期
        ///</summary>
        public const int CF_JUDGE_CHECKIN_TIME = 0x0080;

        #endregion

        #region 管理卡标志

        ///<summary>
        ///下发功能卡
        ///</summary>
        public const int CF_CHANGE_FLAGS = 0x00010000;

        ///<summary>
        ///清空房间信息
        ///</summary>
        public const int CF_CLEAR_ROOM_INFO = 0x00020000;

        ///<summary>
        ///禁止卡以及加密卡必须刷开锁生效
        ///</summary>
        public const int CF_FORBID_CARDS = 0x00040000;

        ///<summary>
        ///勾选则清区域码
        ///</summary>
        public const int CF_SET_ONE_AREA = 0x00080000;

        ///<summary>
        ///勾选则清区域码1
        ///</summary>
        public const int CF_CLR_ONE_AREA = 0x00100000;

        ///<summary>
        ///勾选则设置区域码
        ///</summary>
        public const int CF_SET_ALL_AREA = 0x00200000;

        ///<summary>
        ///勾选则设置区域码1
        ///</summary>
        public const int CF_CLR_ALL_AREA = 0x00400000;

        ///<summary>
        ///勾选下发通道时间（客人离店时不清）
        ///</summary>
        public const int CF_SET_CHANNEL_TIME = 0x00800000;

        #endregion

        #endregion

       
    }
}

/*
 * Builds three lookup lists, each a fixed set of SysType entries that pairs an integer code taken
 * from an enum with a localized display name. Each entry is created on first read, cached in a
 * private field and reused, but its TypeName is set again from L.Text on every read, so the name
 * follows whatever culture is active when the property is read. PMSOrderStatus and OpenLockType
 * build Items by reflecting over their own public properties, keeping enabled SysType values and
 * sorting them by TypeCode. MonthWeeks instead returns its five entries in a fixed order.
 * ISingleton makes Furion register one shared instance of each class, so every consumer gets the
 * same cached SysType objects.
 */
using Domain.Shared;
using Furion.DependencyInjection;
using Furion.Localization;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;

namespace ObdaNo.Domain.Shared;
//PMS订单状态枚举类
public class PMSOrderStatus : ISingleton, IPrivateDependency
{

    //列表
    public List<SysType> Items
    {
        // Each read builds a new list. Reading Items also calls every entry getter, so it creates
        // any entries not yet cached and refreshes all their names before filtering.
        get
        {
            List<SysType> lst = new();
            // Items is skipped by name because reading it here would call this same getter again
            // and recurse without end. Every other public property is read, so a new SysType
            // property takes part with no further change.
            foreach (PropertyInfo item in this.GetType().GetProperties().Where(p => p.Name != "Items"))
            {
                // The as cast gives null for a property that is not a SysType, and the check below
                // then drops it instead of throwing.
                SysType slu = item.GetValue(this) as SysType;
                // Entries created with Enabled = false, such as Checked and In_Receipt below, are
                // left out of the list but can still be read directly through their own
                // properties.
                if (slu != null && slu.Enabled)
                {
                    lst.Add(slu);
                }
            }
            // Sorting by TypeCode makes the list order independent of the order reflection returns
            // properties in. For example, entries with codes 3, 1 and 2 come out as 1, 2, 3.
            // Entries with equal codes keep their reflection order because OrderBy is stable.
            return lst.OrderBy(s => s.TypeCode).ToList();
        }
    }

    /// <summary>
    /// AllowNull and MaybeNull only inform nullable analysis that this field starts as null and is
    /// filled on first read of Pending. They change nothing at run time.
    /// </summary>
    [AllowNull, MaybeNull]
    private SysType pending;
    //待办
    public SysType Pending
    {
        get
        {
            // The object is created once and kept, so every later read returns the same instance.
            // Changes a caller makes to it, such as setting Enabled, persist for all consumers of
            // the shared singleton.
            if (pending == null)
                pending = new SysType { TypeCode = (int)PMSOrderStatusEnum.Pending };
            // The name is assigned on every read, not only on creation, so a later culture change
            // shows up the next time the property is read. The resource key is the same as the
            // property name.
            pending.TypeName = L.Text["Pending"];
            return pending;
        }
    }

    [AllowNull, MaybeNull]
    private SysType checked_;
    //已排除
    public SysType Checked
    {
        get
        {
            // Enabled = false is set only when the object is created. Items excludes this entry
            // unless something later sets Enabled on the cached object.
            if (checked_ == null)
                checked_ = new SysType { TypeCode = (int)PMSOrderStatusEnum.Checked, Enabled = false };
            // Even though Checked is disabled, its name is still refreshed here, so a direct read
            // of Checked shows a current localized name.
            checked_.TypeName = L.Text["Checked"];
            return checked_;
        }
    }

    [AllowNull, MaybeNull]
    private SysType in_Receipt;
    //加载中
    public SysType In_Receipt
    {
        get
        {
            if (in_Receipt == null)
                in_Receipt = new SysType { TypeCode = (int)PMSOrderStatusEnum.In_Receipt, Enabled = false };
            in_Receipt.TypeName = L.Text["In_Receipt"];
            return in_Receipt;
        }
    }

    [AllowNull, MaybeNull]
    private SysType received_Order;
    //待确定状态
    public SysType Received_Order
    {
        get
        {
            // This entry sets no Enabled value, so whether Items includes it depends on SysType's
            // own default for Enabled.
            if (received_Order == null)
                received_Order = new SysType { TypeCode = (int)PMSOrderStatusEnum.Received_Order };
            received_Order.TypeName = L.Text["Received_Order"];
            return received_Order;
        }
    }

    [AllowNull, MaybeNull]
    private SysType cancel_By_User;
    //取消
    public SysType Cancel_By_User
    {
        get
        {
            if (cancel_By_User == null)
                cancel_By_User = new SysType { TypeCode = (int)PMSOrderStatusEnum.Cancel_By_User };
            cancel_By_User.TypeName = L.Text["Cancel_By_User"];
            return cancel_By_User;
        }
    }

    [AllowNull, MaybeNull]
    private SysType confirmed;
    //已确定状态
    public SysType Confirmed
    {
        get
        {
            if (confirmed == null)
                confirmed = new SysType { TypeCode = (int)PMSOrderStatusEnum.Confirmed };
            confirmed.TypeName = L.Text["Confirmed"];
            return confirmed;
        }
    }

    [AllowNull, MaybeNull]
    private SysType checked_Out;
    //已结账
    public SysType Checked_Out
    {
        get
        {
            if (checked_Out == null)
                checked_Out = new SysType { TypeCode = (int)PMSOrderStatusEnum.Checked_Out };
            checked_Out.TypeName = L.Text["Checked_Out"];
            return checked_Out;
        }
    }

    [AllowNull, MaybeNull]
    private SysType guest_Check_Out;
    //Guest_Check_Out
    public SysType Guest_Check_Out
    {
        get
        {
            if (guest_Check_Out == null)
                guest_Check_Out = new SysType { TypeCode = (int)PMSOrderStatusEnum.Guest_Check_Out };
            guest_Check_Out.TypeName = L.Text["Guest_Check_Out"];
            return guest_Check_Out;
        }
    }



}

//开门方式
public class OpenLockType : ISingleton, IPrivateDependency
{
    //列表
    public List<SysType> Items
    {
        // Same reflection scheme as PMSOrderStatus.Items. The name filter on Items is required
        // here for the same reason, to keep the getter from calling itself.
        get
        {
            List<SysType> lst = new();
            // This class has many SysType properties, and each read of Items calls every one of
            // their getters and a localization lookup for each.
            foreach (PropertyInfo item in this.GetType().GetProperties().Where(p => p.Name != "Items"))
            {
                SysType slu = item.GetValue(this) as SysType;
                if (slu != null && slu.Enabled)
                {
                    lst.Add(slu);
                }
            }
            // Ordering is by the enum codes, so the list order is set by OpenLockTypeEnum values,
            // not by the order the properties are declared below.
            return lst.OrderBy(s => s.TypeCode).ToList();
        }
    }

    [AllowNull, MaybeNull]
    private SysType mechanical_Key;
    /// <summary>
    /// None of the OpenLockType entries set Enabled, so all of them are treated the same by the
    /// Items filter.
    /// </summary>
    public SysType Mechanical_Key
    {
        get
        {
            // The entry is cached on first read, and its TypeCode comes from
            // OpenLockTypeEnum.Mechanical_Key through an int cast.
            if (mechanical_Key == null)
                mechanical_Key = new SysType { TypeCode = (int)OpenLockTypeEnum.Mechanical_Key };
            mechanical_Key.TypeName = L.Text["Mechanical_Key"];
            return mechanical_Key;
        }
    }

    [AllowNull, MaybeNull]
    private SysType gUEST_CARD;

    /// <summary>
    /// The backing field spells the name with a lowercase first letter and otherwise matches the
    /// property; the key passed to L.Text below is the property name.
    /// </summary>
    public SysType GUEST_CARD
    {
        get
        {
            if (gUEST_CARD == null)
                gUEST_CARD = new SysType { TypeCode = (int)OpenLockTypeEnum.GUEST_CARD };
            gUEST_CARD.TypeName = L.Text["GUEST_CARD"];
            return gUEST_CARD;
        }
    }

    [AllowNull, MaybeNull]
    private SysType fLOOR_CARD;
    public SysType FLOOR_CARD
    {
        get
        {
            if (fLOOR_CARD == null)
                fLOOR_CARD = new SysType { TypeCode = (int)OpenLockTypeEnum.FLOOR_CARD };
            fLOOR_CARD.TypeName = L.Text["FLOOR_CARD"];
            return fLOOR_CARD;
        }
    }
    [AllowNull, MaybeNull]
    private SysType cHIEF_CARD;
    public SysType CHIEF_CARD
    {
        get
        {
            if (cHIEF_CARD == null)
                cHIEF_CARD = new SysType { TypeCode = (int)OpenLockTypeEnum.CHIEF_CARD };
            cHIEF_CARD.TypeName = L.Text["CHIEF_CARD"];
            return cHIEF_CARD;
        }
    }
    [AllowNull, MaybeNull]
    private SysType eMERGENT_CARD;
    public SysType EMERGENT_CARD
    {
        get
        {
            if (eMERGENT_CARD == null)
                eMERGENT_CARD = new SysType { TypeCode = (int)OpenLockTypeEnum.EMERGENT_CARD };
            eMERGENT_CARD.TypeName = L.Text["EMERGENT_CARD"];
            return eMERGENT_CARD;
        }
    }
    [AllowNull, MaybeNull]
    private SysType bUILDING_CARD;
    public SysType BUILDING_CARD
    {
        get
        {
            if (bUILDING_CARD == null)
                bUILDING_CARD = new SysType { TypeCode = (int)OpenLockTypeEnum.BUILDING_CARD };
            bUILDING_CARD.TypeName = L.Text["BUILDING_CARD"];
            return bUILDING_CARD;
        }
    }
    [AllowNull, MaybeNull]
    private SysType close_Door_By_Card;
    public SysType Close_Door_By_Card
    {
        get
        {
            if (close_Door_By_Card == null)
                close_Door_By_Card = new SysType { TypeCode = (int)OpenLockTypeEnum.Close_Door_By_Card };
            close_Door_By_Card.TypeName = L.Text["Close_Door_By_Card"];
            return close_Door_By_Card;
        }
    }
    [AllowNull, MaybeNull]
    private SysType open_Door_From_Inside;
    public SysType Open_Door_From_Inside
    {
        get
        {
            if (open_Door_From_Inside == null)
                open_Door_From_Inside = new SysType { TypeCode = (int)OpenLockTypeEnum.Open_Door_From_Inside };
            open_Door_From_Inside.TypeName = L.Text["Open_Door_From_Inside"];
            return open_Door_From_Inside;
        }
    }
    [AllowNull, MaybeNull]
    private SysType sTAFF_CARD;
    public SysType STAFF_CARD
    {
        get
        {
            if (sTAFF_CARD == null)
                sTAFF_CARD = new SysType { TypeCode = (int)OpenLockTypeEnum.STAFF_CARD };
            sTAFF_CARD.TypeName = L.Text["STAFF_CARD"];
            return sTAFF_CARD;
        }
    }
    [AllowNull, MaybeNull]
    private SysType bACKUP_CARD;
    public SysType BACKUP_CARD
    {
        get
        {
            if (bACKUP_CARD == null)
                bACKUP_CARD = new SysType { TypeCode = (int)OpenLockTypeEnum.BACKUP_CARD };
            bACKUP_CARD.TypeName = L.Text["BACKUP_CARD"];
            return bACKUP_CARD;
        }
    }
    [AllowNull, MaybeNull]
    private SysType oT_RFU10;
    /// <summary>
    /// Lookup key and enum member both use the property name OT_RFU10 as it stands.
    /// </summary>
    public SysType OT_RFU10
    {
        get
        {
            if (oT_RFU10 == null)
                oT_RFU10 = new SysType { TypeCode = (int)OpenLockTypeEnum.OT_RFU10 };
            oT_RFU10.TypeName = L.Text["OT_RFU10"];
            return oT_RFU10;
        }
    }
    [AllowNull, MaybeNull]
    private SysType oT_RFU11;
    /// <summary>
    /// Same pattern as OT_RFU10, with its own enum member and key.
    /// </summary>
    public SysType OT_RFU11
    {
        get
        {
            if (oT_RFU11 == null)
                oT_RFU11 = new SysType { TypeCode = (int)OpenLockTypeEnum.OT_RFU11 };
            oT_RFU11.TypeName = L.Text["OT_RFU11"];
            return oT_RFU11;
        }
    }
    [AllowNull, MaybeNull]
    private SysType replacing_Operation;
    public SysType Replacing_Operation
    {
        get
        {
            if (replacing_Operation == null)
                replacing_Operation = new SysType { TypeCode = (int)OpenLockTypeEnum.Replacing_Operation};
            replacing_Operation.TypeName = L.Text["Replacing_Operation"];
            return replacing_Operation;
        }
    }
    [AllowNull, MaybeNull]
    private SysType iNSTALL_CARD;
    public SysType INSTALL_CARD
    {
        get
        {
            if (iNSTALL_CARD == null)
                iNSTALL_CARD = new SysType { TypeCode = (int)OpenLockTypeEnum.INSTALL_CARD };
            iNSTALL_CARD.TypeName = L.Text["INSTALL_CARD"];
            return iNSTALL_CARD;
        }
    }
    [AllowNull, MaybeNull]
    private SysType tIME_CARD;
    public SysType TIME_CARD
    {
        get
        {
            if (tIME_CARD == null)
                tIME_CARD = new SysType { TypeCode = (int)OpenLockTypeEnum.TIME_CARD };
            tIME_CARD.TypeName = L.Text["TIME_CARD"];
            return tIME_CARD;
        }
    }
    [AllowNull, MaybeNull]
    private SysType eLEVATOR_CARD;
    public SysType ELEVATOR_CARD
    {
        get
        {
            if (eLEVATOR_CARD == null)
                eLEVATOR_CARD = new SysType { TypeCode = (int)OpenLockTypeEnum.ELEVATOR_CARD };
            eLEVATOR_CARD.TypeName = L.Text["ELEVATOR_CARD"];
            return eLEVATOR_CARD;
        }
    }
    [AllowNull, MaybeNull]
    private SysType whiteList_Card;
    /// <summary>
    /// The backing field is named whiteList_Card while the property, enum member and resource key
    /// all use White_List_Card.
    /// </summary>
    public SysType White_List_Card
    {
        get
        {
            if (whiteList_Card == null)
                whiteList_Card = new SysType { TypeCode = (int)OpenLockTypeEnum.White_List_Card };
            whiteList_Card.TypeName = L.Text["White_List_Card"];
            return whiteList_Card;
        }
    }
    [AllowNull, MaybeNull]
    private SysType aPP_Open_Lock;
    /// <summary>
    /// The field aPP_Open_Lock backs this property; the enum member and key use App_Open_Lock.
    /// </summary>
    public SysType App_Open_Lock
    {
        get
        {
            if (aPP_Open_Lock == null)
                aPP_Open_Lock = new SysType { TypeCode = (int)OpenLockTypeEnum.App_Open_Lock };
            aPP_Open_Lock.TypeName = L.Text["App_Open_Lock"];
            return aPP_Open_Lock;
        }
    }
    [AllowNull, MaybeNull]
    private SysType remote_Open_Lock;
    public SysType Remote_Open_Lock
    {
        get
        {
            if (remote_Open_Lock == null)
                remote_Open_Lock = new SysType { TypeCode = (int)OpenLockTypeEnum.Remote_Open_Lock };
            remote_Open_Lock.TypeName = L.Text["Remote_Open_Lock"];
            return remote_Open_Lock;
        }
    }
    [AllowNull, MaybeNull]
    private SysType check_Out_Operation;
    public SysType Check_Out_Operation
    {
        get
        {
            if (check_Out_Operation == null)
                check_Out_Operation = new SysType { TypeCode = (int)OpenLockTypeEnum.Check_Out_Operation };
            check_Out_Operation.TypeName = L.Text["Check_Out_Operation"];
            return check_Out_Operation;
        }
    }
    [AllowNull, MaybeNull]
    private SysType oT_APP_LOCK;
    public SysType OT_APP_LOCK
    {
        get
        {
            // From this entry on, the TypeCode still comes from the enum member named after the
            // property.
            if (oT_APP_LOCK == null)
                oT_APP_LOCK = new SysType { TypeCode = (int)OpenLockTypeEnum.OT_APP_LOCK };
            // From here on, the key passed to L.Text is display text, not the property name, so
            // resources must hold an entry under that exact text for it to be translated.
            oT_APP_LOCK.TypeName = L.Text["App上锁"];
            return oT_APP_LOCK;
        }
    }
    [AllowNull, MaybeNull]
    private SysType oT_OPEN_CHANNEL;
    public SysType OT_OPEN_CHANNEL
    {
        get
        {
            if (oT_OPEN_CHANNEL == null)
                oT_OPEN_CHANNEL = new SysType { TypeCode = (int)OpenLockTypeEnum.OT_OPEN_CHANNEL };
            // Keyed by text like the entry above; renaming the property does not change the key.
            oT_OPEN_CHANNEL.TypeName = L.Text["开启通道锁"];
            return oT_OPEN_CHANNEL;
        }
    }
    [AllowNull, MaybeNull]
    private SysType oT_CLOSE_CHANNEL;
    public SysType OT_CLOSE_CHANNEL
    {
        get
        {
            if (oT_CLOSE_CHANNEL == null)
                oT_CLOSE_CHANNEL = new SysType { TypeCode = (int)OpenLockTypeEnum.OT_CLOSE_CHANNEL };
            oT_CLOSE_CHANNEL.TypeName = L.Text["关闭通道锁"];
            return oT_CLOSE_CHANNEL;
        }
    }
    [AllowNull, MaybeNull]
    private SysType oT_CLEAR_CARD;
    public SysType OT_CLEAR_CARD
    {
        get
        {
            if (oT_CLEAR_CARD == null)
                oT_CLEAR_CARD = new SysType { TypeCode = (int)OpenLockTypeEnum.OT_CLEAR_CARD };
            // The key is literal text, so editing this string changes which resource entry is
            // used.
            oT_CLEAR_CARD.TypeName = L.Text["清除卡"];
            return oT_CLEAR_CARD;
        }
    }
    [AllowNull, MaybeNull]
    private SysType oT_LOCK_SETTING_CARD;
    public SysType OT_LOCK_SETTING_CARD
    {
        get
        {
            if (oT_LOCK_SETTING_CARD == null)
                oT_LOCK_SETTING_CARD = new SysType { TypeCode = (int)OpenLockTypeEnum.OT_LOCK_SETTING_CARD };
            // Same text-keyed lookup; the TypeCode still comes from the matching enum member.
            oT_LOCK_SETTING_CARD.TypeName = L.Text["锁体设置卡"];
            return oT_LOCK_SETTING_CARD;
        }
    }
    [AllowNull, MaybeNull]
    private SysType oT_SYS_PARA_SET_CARD;
    public SysType OT_SYS_PARA_SET_CARD
    {
        get
        {
            if (oT_SYS_PARA_SET_CARD == null)
                oT_SYS_PARA_SET_CARD = new SysType { TypeCode = (int)OpenLockTypeEnum.OT_SYS_PARA_SET_CARD };
            oT_SYS_PARA_SET_CARD.TypeName = L.Text["参数设置卡"];
            return oT_SYS_PARA_SET_CARD;
        }
    }
    [AllowNull, MaybeNull]
    private SysType oT_FSX_OPEN;
    public SysType OT_FSX_OPEN
    {
        get
        {
            if (oT_FSX_OPEN == null)
                oT_FSX_OPEN = new SysType { TypeCode = (int)OpenLockTypeEnum.OT_FSX_OPEN };
            // This entry and OT_FSX_CLOSE below use separate keys and separate enum members, so
            // each gets its own code in Items.
            oT_FSX_OPEN.TypeName = L.Text["反锁线开锁"];
            return oT_FSX_OPEN;
        }
    }
    [AllowNull, MaybeNull]
    private SysType oT_FSX_CLOSE;
    public SysType OT_FSX_CLOSE
    {
        get
        {
            if (oT_FSX_CLOSE == null)
                oT_FSX_CLOSE = new SysType { TypeCode = (int)OpenLockTypeEnum.OT_FSX_CLOSE };
            oT_FSX_CLOSE.TypeName = L.Text["反锁线关锁"];
            return oT_FSX_CLOSE;
        }
    }
    [AllowNull, MaybeNull]
    private SysType oT_AUTO_CLOSE;
    public SysType OT_AUTO_CLOSE
    {
        get
        {
            if (oT_AUTO_CLOSE == null)
                oT_AUTO_CLOSE = new SysType { TypeCode = (int)OpenLockTypeEnum.OT_AUTO_CLOSE };
            // Text-keyed lookup, like the surrounding entries.
            oT_AUTO_CLOSE.TypeName = L.Text["定时自动关锁"];
            return oT_AUTO_CLOSE;
        }
    }
    [AllowNull, MaybeNull]
    private SysType oT_MJCM_OPEN;
    public SysType OT_MJCM_OPEN
    {
        get
        {
            if (oT_MJCM_OPEN == null)
                oT_MJCM_OPEN = new SysType { TypeCode = (int)OpenLockTypeEnum.OT_MJCM_OPEN };
            oT_MJCM_OPEN.TypeName = L.Text["门禁出门按钮开锁"];
            return oT_MJCM_OPEN;
        }
    }


    [AllowNull, MaybeNull]
    private SysType oT_CLIENT_CARD;
    public SysType OT_CLIENT_CARD
    {
        get
        {
            // The key here is text like the entries above; the enum member is OT_CLIENT_CARD.
            if (oT_CLIENT_CARD == null)
                oT_CLIENT_CARD = new SysType { TypeCode = (int)OpenLockTypeEnum.OT_CLIENT_CARD };
            oT_CLIENT_CARD.TypeName = L.Text["授权卡"];
            return oT_CLIENT_CARD;
        }
    }

    [AllowNull, MaybeNull]
    private SysType oT_CLIENT_CARD_KEY_CLEAR;
    public SysType OT_CLIENT_CARD_KEY_CLEAR
    {
        get
        {
            if (oT_CLIENT_CARD_KEY_CLEAR == null)
                oT_CLIENT_CARD_KEY_CLEAR = new SysType { TypeCode = (int)OpenLockTypeEnum.OT_CLIENT_CARD_KEY_CLEAR };
            // The slash in this key is part of the literal text, so the resource entry must use
            // the same text with the slash.
            oT_CLIENT_CARD_KEY_CLEAR.TypeName = L.Text["授权卡清空/钥匙恢复出厂设置"];
            return oT_CLIENT_CARD_KEY_CLEAR;
        }
    }

    [AllowNull, MaybeNull]
    private SysType oT_FLOOR_CONTROL;
    public SysType OT_FLOOR_CONTROL
    {
        get
        {
            if (oT_FLOOR_CONTROL == null)
                oT_FLOOR_CONTROL = new SysType { TypeCode = (int)OpenLockTypeEnum.OT_FLOOR_CONTROL };
            // The three control entries from here to the end of the class follow the same
            // text-keyed pattern as this one.
            oT_FLOOR_CONTROL.TypeName = L.Text["启用/禁用楼层控制"];
            return oT_FLOOR_CONTROL;
        }
    }

    [AllowNull, MaybeNull]
    private SysType oT_TIME_CONTROL;
    public SysType OT_TIME_CONTROL
    {
        get
        {
            if (oT_TIME_CONTROL == null)
                oT_TIME_CONTROL = new SysType { TypeCode = (int)OpenLockTypeEnum.OT_TIME_CONTROL };
            oT_TIME_CONTROL.TypeName = L.Text["启用/禁用时间控制"];
            return oT_TIME_CONTROL;
        }
    }

    [AllowNull, MaybeNull]
    private SysType oT_ROOM_CONTROL;
    public SysType OT_ROOM_CONTROL
    {
        get
        {
            if (oT_ROOM_CONTROL == null)
                oT_ROOM_CONTROL = new SysType { TypeCode = (int)OpenLockTypeEnum.OT_ROOM_CONTROL };
            // Last entry of OpenLockType; like every entry in this class it is part of Items
            // unless its Enabled is false.
            oT_ROOM_CONTROL.TypeName = L.Text["启用/禁用房号控制"];
            return oT_ROOM_CONTROL;
        }
    }


}
/// <summary>
/// Holds the five week positions within a month as SysType entries with codes from MonthWeekEnum,
/// using the same lazy creation and refreshed names as the classes above.
/// </summary>
public class MonthWeeks : ISingleton, IPrivateDependency
{
    public List<SysType> Items
    {
        get
        {
            // Unlike the other two classes, the list is written out by hand: it ignores Enabled,
            // does not sort by TypeCode, and always holds these five entries in this order. A new
            // property added to the class does not appear here until it is added to this line.
            return new List<SysType> { First, Second, Third, Fouth, Last };
        }
    }
    [AllowNull, MaybeNull]
    private SysType fist;
    public SysType First
    {
        get
        {
            // Created once on first read of First, either directly or through Items, and reused
            // afterwards.
            if (fist == null)
                fist = new SysType { TypeCode = (int)MonthWeekEnum.First };
            // The key is the property name, and it is looked up again on each read so the name
            // follows the current culture.
            fist.TypeName = L.Text["First"];
            return fist;
        }
    }

    [AllowNull, MaybeNull]
    private SysType second;
    public SysType Second
    {
        get
        {
            if (second == null)
                second = new SysType { TypeCode = (int)MonthWeekEnum.Second };
            second.TypeName = L.Text["Second"];
            return second;
        }
    }

    [AllowNull, MaybeNull]
    private SysType third;
    public SysType Third
    {
        get
        {
            if (third == null)
                third = new SysType { TypeCode = (int)MonthWeekEnum.Third };
            third.TypeName = L.Text["Third"];
            return third;
        }
    }

    [AllowNull, MaybeNull]
    private SysType fouth;
    public SysType Fouth
    {
        get
        {
            // The enum member, field, property and key all use the spelling Fouth, so a resource
            // entry must use that same key.
            if (fouth == null)
                fouth = new SysType { TypeCode = (int)MonthWeekEnum.Fouth };
            fouth.TypeName = L.Text["Fouth"];
            return fouth;
        }
    }

    [AllowNull, MaybeNull]
    private SysType last;
    public SysType Last
    {
        get
        {
            if (last == null)
                last = new SysType { TypeCode = (int)MonthWeekEnum.Last };
            // Last is placed after Fouth in Items because of where it appears in the list above,
            // not because of its TypeCode.
            last.TypeName = L.Text["Last"];
            return last;
        }
    }


}

/*
 * Provides the card-type catalogue as a shared singleton. Each property lazily creates one SysType
 * with a fixed TypeCode and reassigns its TypeName from the localizer on every read, so the same
 * instance comes back each time but its label follows the current culture. Items gathers the
 * catalogue by reflection: it invokes every public property getter except its own, keeps only
 * entries whose Enabled is true, and sorts them by TypeCode. Because those getters run inside
 * Items, an entry first created through Items is the same cached object later returned by its own
 * property. Some entries set Enabled explicitly; the rest leave it to SysType's default.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Domain.Shared;
using Furion.DependencyInjection;
using Furion.Localization;

namespace ObdaNo.Domain.Shared;

/// <summary>
/// Marked with Furion's ISingleton, so one instance and its cached SysType objects are shared by
/// every consumer resolved from the container.
/// </summary>
public class CardType : ISingleton
{
    #region Field

    /// <summary>
    /// Backing fields start null and are filled on the first read of their property. AllowNull and
    /// MaybeNull tell the nullable analyzer that this null start is expected.
    /// </summary>
    [AllowNull]
    [MaybeNull]
    private SysType _clientCard;

    [AllowNull]
    [MaybeNull]
    private SysType _guestCard;

    [AllowNull]
    [MaybeNull]
    private SysType _floorCard;

    [AllowNull]
    [MaybeNull]
    private SysType _buildingCard;

    [AllowNull]
    [MaybeNull]
    private SysType _emergentCard;

    [AllowNull]
    [MaybeNull]
    private SysType _chiefCard;

    [AllowNull]
    [MaybeNull]
    private SysType _installCard;

    [AllowNull]
    [MaybeNull]
    private SysType _lostCard;

    [AllowNull]
    [MaybeNull]
    private SysType _unLostCard;

    [AllowNull]
    [MaybeNull]
    private SysType _timeCard;

    [AllowNull]
    [MaybeNull]
    private SysType _dataCard;

    [AllowNull]
    [MaybeNull]
    private SysType _factoryCard;

    [AllowNull]
    [MaybeNull]
    private SysType _timeStopCard;

    [AllowNull]
    [MaybeNull]
    private SysType _upgradeCard;

    [AllowNull]
    [MaybeNull]
    private SysType _checkoutCard;

    [AllowNull]
    [MaybeNull]
    private SysType _officeCard;

    [AllowNull]
    [MaybeNull]
    private SysType _manageCard;

    [AllowNull]
    [MaybeNull]
    private SysType _staffCard;

    [AllowNull]
    [MaybeNull]
    private SysType _lockSettingCard;

    [AllowNull]
    [MaybeNull]
    private SysType _backupCard;

    [AllowNull]
    [MaybeNull]
    private SysType _elevatorCard;

    [AllowNull]
    [MaybeNull]
    private SysType _joinNetCard;

    [AllowNull]
    [MaybeNull]
    private SysType _exitNetCard;

    [AllowNull]
    [MaybeNull]
    private SysType _paraSettingCard;

    [AllowNull]
    [MaybeNull]
    private SysType _acsElevatorSetCard;

    [AllowNull]
    [MaybeNull]
    private SysType _lostReadCard;

    [AllowNull]
    [MaybeNull]
    private SysType _batchInfoSetCard;

    [AllowNull]
    [MaybeNull]
    private SysType _batchInfoReadCard;

    [AllowNull]
    [MaybeNull]
    private SysType _emptyCard;

    #endregion

    #region Property

    /// <summary>
    /// Each read returns a new list, but its elements are the cached SysType instances, so a change
    /// made to one of them is seen by every caller.
    /// </summary>
    public List<SysType> Items
    {
        get
        {
            List<SysType> list = [];

            // Items itself is excluded because calling GetValue on it would call this getter again
            // and recurse without end.
            IEnumerable<PropertyInfo> props = GetType().GetProperties()
                .Where(p => p.Name != nameof(Items));

            foreach (PropertyInfo item in props)
            {
                // GetValue runs each property getter, which creates and localizes the entry as a
                // side effect. The explicit == true comparison keeps only entries whose Enabled is
                // true.
                if (item.GetValue(this) is SysType type && type.Enabled == true)
                {
                    list.Add(type);
                }
            }

            // Sorting by TypeCode makes the result independent of the order in which reflection
            // returns properties; for example, EMERGENT_CARD (4) comes before JOIN_NET_CARD (21).
            return list.OrderBy(s => s.TypeCode).ToList();
        }
    }

    public SysType CLIENT_CARD
    {
        get
        {
            // The ??= creates the entry only once, and later reads reuse it. TypeName is then
            // reassigned on every read, with the property name as the localization key, so a
            // culture change shows up on the next access.
            _clientCard ??= new SysType { TypeCode = 0 };
            _clientCard.TypeName = L.Text[nameof(CLIENT_CARD)];
            return _clientCard;
        }
    }

    public SysType GUEST_CARD
    {
        get
        {
            _guestCard ??= new SysType { TypeCode = 1 };
            _guestCard.TypeName = L.Text[nameof(GUEST_CARD)];
            return _guestCard;
        }
    }

    public SysType FLOOR_CARD
    {
        get
        {
            _floorCard ??= new SysType { TypeCode = 2 };
            _floorCard.TypeName = L.Text[nameof(FLOOR_CARD)];
            return _floorCard;
        }
    }

    public SysType BUILDING_CARD
    {
        get
        {
            _buildingCard ??= new SysType { TypeCode = 3 };
            _buildingCard.TypeName = L.Text[nameof(BUILDING_CARD)];
            return _buildingCard;
        }
    }

    public SysType EMERGENT_CARD
    {
        get
        {
            // Sets Enabled = true at creation, so Items includes this entry whatever SysType's
            // default is.
            _emergentCard ??= new SysType
            {
                TypeCode = 4,
                Enabled = true
            };
            _emergentCard.TypeName = L.Text[nameof(EMERGENT_CARD)];
            return _emergentCard;
        }
    }

    public SysType CHIEF_CARD
    {
        get
        {
            _chiefCard ??= new SysType { TypeCode = 5 };
            _chiefCard.TypeName = L.Text[nameof(CHIEF_CARD)];
            return _chiefCard;
        }
    }

    public SysType INSTALL_CARD
    {
        get
        {
            _installCard ??= new SysType { TypeCode = 6 };
            _installCard.TypeName = L.Text[nameof(INSTALL_CARD)];
            return _installCard;
        }
    }

    public SysType LOST_CARD
    {
        get
        {
            _lostCard ??= new SysType { TypeCode = 7 };
            _lostCard.TypeName = L.Text[nameof(LOST_CARD)];
            return _lostCard;
        }
    }

    public SysType UN_LOST_CARD
    {
        get
        {
            _unLostCard ??= new SysType { TypeCode = 8 };
            _unLostCard.TypeName = L.Text[nameof(UN_LOST_CARD)];
            return _unLostCard;
        }
    }

    public SysType TIME_CARD
    {
        get
        {
            _timeCard ??= new SysType { TypeCode = 9 };
            _timeCard.TypeName = L.Text[nameof(TIME_CARD)];
            return _timeCard;
        }
    }

    public SysType DATA_CARD
    {
        get
        {
            _dataCard ??= new SysType { TypeCode = 10 };
            _dataCard.TypeName = L.Text[nameof(DATA_CARD)];
            return _dataCard;
        }
    }

    public SysType FACTORY_CARD
    {
        get
        {
            _factoryCard ??= new SysType { TypeCode = 11 };
            _factoryCard.TypeName = L.Text[nameof(FACTORY_CARD)];
            return _factoryCard;
        }
    }

    public SysType TIME_STOP_CARD
    {
        get
        {
            _timeStopCard ??= new SysType { TypeCode = 12 };
            _timeStopCard.TypeName = L.Text[nameof(TIME_STOP_CARD)];
            return _timeStopCard;
        }
    }

    public SysType UPGRADE_CARD
    {
        get
        {
            _upgradeCard ??= new SysType { TypeCode = 13 };
            _upgradeCard.TypeName = L.Text[nameof(UPGRADE_CARD)];
            return _upgradeCard;
        }
    }

    public SysType CHECKOUT_CARD
    {
        get
        {
            _checkoutCard ??= new SysType { TypeCode = 14 };
            _checkoutCard.TypeName = L.Text[nameof(CHECKOUT_CARD)];
            return _checkoutCard;
        }
    }

    public SysType OFFICE_CARD
    {
        get
        {
            _officeCard ??= new SysType { TypeCode = 15 };
            _officeCard.TypeName = L.Text[nameof(OFFICE_CARD)];
            return _officeCard;
        }
    }

    public SysType MANAGE_CARD
    {
        get
        {
            _manageCard ??= new SysType { TypeCode = 16 };
            _manageCard.TypeName = L.Text[nameof(MANAGE_CARD)];
            return _manageCard;
        }
    }

    public SysType STAFF_CARD
    {
        get
        {
            _staffCard ??= new SysType { TypeCode = 17 };
            _staffCard.TypeName = L.Text[nameof(STAFF_CARD)];
            return _staffCard;
        }
    }

    public SysType LOCK_SETTING_CARD
    {
        get
        {
            _lockSettingCard ??= new SysType { TypeCode = 18 };
            _lockSettingCard.TypeName = L.Text[nameof(LOCK_SETTING_CARD)];
            return _lockSettingCard;
        }
    }

    public SysType BACKUP_CARD
    {
        get
        {
            _backupCard ??= new SysType { TypeCode = 19 };
            _backupCard.TypeName = L.Text[nameof(BACKUP_CARD)];
            return _backupCard;
        }
    }

    public SysType ELEVATOR_CARD
    {
        get
        {
            _elevatorCard ??= new SysType { TypeCode = 20 };
            _elevatorCard.TypeName = L.Text[nameof(ELEVATOR_CARD)];
            return _elevatorCard;
        }
    }

    public SysType JOIN_NET_CARD
    {
        get
        {
            // Codes 21 through 24 and 27 through 29 are likewise created with Enabled = true.
            _joinNetCard ??= new SysType
            {
                TypeCode = 21,
                Enabled = true
            };
            _joinNetCard.TypeName = L.Text[nameof(JOIN_NET_CARD)];
            return _joinNetCard;
        }
    }

    public SysType EXIT_NET_CARD
    {
        get
        {
            _exitNetCard ??= new SysType
            {
                TypeCode = 22,
                Enabled = true
            };
            _exitNetCard.TypeName = L.Text[nameof(EXIT_NET_CARD)];
            return _exitNetCard;
        }
    }

    public SysType PARA_SETTING_CARD
    {
        get
        {
            _paraSettingCard ??= new SysType
            {
                TypeCode = 23,
                Enabled = true
            };
            _paraSettingCard.TypeName = L.Text[nameof(PARA_SETTING_CARD)];
            return _paraSettingCard;
        }
    }

    public SysType ACS_ELEVATOR_SET_CARD
    {
        get
        {
            _acsElevatorSetCard ??= new SysType
            {
                TypeCode = 24,
                Enabled = true
            };
            _acsElevatorSetCard.TypeName = L.Text[nameof(ACS_ELEVATOR_SET_CARD)];
            return _acsElevatorSetCard;
        }
    }

    public SysType LOST_READ_CARD
    {
        get
        {
            // Takes code 27. No entry here uses 25 or 26, so the codes are not contiguous and
            // cannot serve as list positions.
            _lostReadCard ??= new SysType
            {
                TypeCode = 27,
                Enabled = true
            };
            _lostReadCard.TypeName = L.Text[nameof(LOST_READ_CARD)];
            return _lostReadCard;
        }
    }

    public SysType BATCH_INFO_SET_CARD
    {
        get
        {
            _batchInfoSetCard ??= new SysType
            {
                TypeCode = 28,
                Enabled = true
            };
            _batchInfoSetCard.TypeName = L.Text[nameof(BATCH_INFO_SET_CARD)];
            return _batchInfoSetCard;
        }
    }

    public SysType BATCH_INFO_READ_CARD
    {
        get
        {
            _batchInfoReadCard ??= new SysType
            {
                TypeCode = 29,
                Enabled = true
            };
            _batchInfoReadCard.TypeName = L.Text[nameof(BATCH_INFO_READ_CARD)];
            return _batchInfoReadCard;
        }
    }

    public SysType EMPTY_CARD
    {
        get
        {
            // Code 99 is created with Enabled = false, so Items leaves it out unless Enabled is
            // later changed on the shared instance. It can still be read through this property.
            _emptyCard ??= new SysType
            {
                TypeCode = 99,
                Enabled = false
            };
            _emptyCard.TypeName = L.Text[nameof(EMPTY_CARD)];
            return _emptyCard;
        }
    }
    #endregion

}

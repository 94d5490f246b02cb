namespace Domain.Shared.Services;

/// <summary>
/// 服务端与客户端共用的房号/锁号规则
/// </summary>
public class SharedService : ISharedService
{
    public string GenLockNo(string buildingCode, string layerCode, string roomCode, string subRoomCode)
    {
        var lockNo = $"{buildingCode?.Trim().PadLeft(3, '0')}.{layerCode?.Trim().PadLeft(3, '0')}.{roomCode?.Trim().PadLeft(5, '0')}";
        return string.IsNullOrWhiteSpace(subRoomCode) ? lockNo : lockNo + "." + subRoomCode.Trim();
    }

    public string GetRoomCodeByRoomName(string roomName, int len = 5)
    {
        var digits = new string((roomName ?? "").Where(char.IsDigit).ToArray());
        return digits.Length > len ? digits[^len..] : digits;
    }

    public string EreaseLockNoZero(string lockNo)
    {
        if (string.IsNullOrWhiteSpace(lockNo))
            return string.Empty;
        return string.Join(".", lockNo.Split('.').Select(p => p.Trim().TrimStart('0')));
    }
}

namespace ObdaNo.Domain.Shared
{
    /// <summary>
    /// These are the raw byte values of card state, from 0 to 4, matching the names used in
    /// CardStates.
    /// </summary>
    public class CardStateConsts
    {
        /// <summary>
        /// 未使用 
        /// </summary>
    public const byte UNUSE = 0;

        /// <summary>
        /// 已使用
        /// </summary>
        public const byte INUSE = 1;


        /// <summary>
        /// 挂失
        /// </summary>
        public const byte LOST = 2;

        /// <summary>
        /// 预留
        /// </summary>
        public const byte RESERVE = 3;


        /// <summary>
        /// 挂失替换（表示替换掉的卡）
        /// </summary>
        public const byte LOSTORDER = 4; 

    }
   
}

/*
 * Message kinds numbered from 1, so default value 0 matches no member.
 */
namespace DorsaTia.Enum
{
    public enum EMessageType
    {
        Alert = 1,
        Error = 2,
        Success = 3,
        Info = 4,
    }
}

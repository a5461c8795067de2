/*
 * Camera channels with Portuguese labels and explicit values 0 to 4; FRONT is zero, so it is the
 * default channel.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumDeviceVideoChannels
    {
        [Description("Frontal")] FRONT = 0,
        [Description("Interna")] INTERNAL = 1,
        [Description("DMS")] DMS = 2,
        [Description("Lateral direita")] RIGHT_LATERAL = 3,
        [Description("Lateral esquerda")] LEFT_LATERAL = 4,
    }
}

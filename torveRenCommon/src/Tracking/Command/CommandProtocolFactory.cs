/*
 * Chooses the command encoder for a device. It picks by the numeric manufacturer code and, for two
 * manufacturers, by product id, then builds the protocol from the device. It returns null when
 * there is no device, when the manufacturer has no encoder or is unknown, and when construction
 * throws. Callers therefore have to handle a null result before building commands.
 */
using System;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Log;
using _torveRen.Common.Tracking.Command.Protocols;
using _torveRen.Common.Tracking.Command.Protocols.Maxtrack;
using static _torveRen.Common.Log.Logger;

namespace _torveRen.Common.Tracking.Command
{
    public class CommandProtocolFactory
    {
        private readonly Domain.Device device;

        public CommandProtocolFactory(Domain.Device device)
        {
            this.device = device;
        }

        public CommandProtocol GetProtocol()
        {
            try
            {
                // A factory created with a null device yields null here, without any log entry.
                if (this.device == null)
                {
                    return null;
                }

                string serialNumber = device.SerialNumber;

                switch (device.Manufacturer)
                {
                    // Suntech devices use the 4315 encoder only for the two listed product ids.
                    // Every other Suntech product falls back to the general Suntech encoder.
                    case 5: //Suntech:
                        if (device.ID_Product.Equals((int)EnumProductIdSuntech.ST4315) || device.ID_Product.Equals((int)EnumProductIdSuntech.Trasmiter_OTA))
                        {
                            return new Suntech4315Protocol(device);
                        }

                        return new SuntechProtocol(device);
                    // Manufacturer 9 always maps to the protobuf encoder. Manufacturer 4 maps to
                    // it only for the four listed product ids and otherwise to the older Maxtrack
                    // encoder. The same four ids gate the library upload in CommonCommands.
                    case 9:
                        return new MaxpbProtocol(device);
                    case 4:
                        if (device.ID_Product.Equals((int)EnumProductIdMaxtrack.LITE) ||
                            device.ID_Product.Equals((int)EnumProductIdMaxtrack.PLUS) ||
                            device.ID_Product.Equals((int)EnumProductIdMaxtrack.MAX) || 
                            device.ID_Product.Equals((int)EnumProductIdMaxtrack.LITE_PRO))
                        {
                            return new MaxpbProtocol(device);
                        }
                        return new MaxtrackProtocol(device);
                    case 3:
                        return new TeltonikaProtocol(device);
                    case 12:
                        return new XirgoProtocol(device);
                    // Code 13 is a known manufacturer without an encoder. It returns null
                    // silently, unlike the default branch, which logs a warning.
                    case 13:
                        return null;
                    case 15:
                        return new JimiProtocol(device);
                    case 17:
                        // x3 OEM
                        return new x3Protocol(device);

                    default:
                        Logger.CaptureMessage("Manufacturer not found.", LogLevel.WARNING, Application.ALIVE);
                        return null;
                }
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, LogLevel.ERROR, Application.ALIVE);
            }

            return null;
        }
    }
}

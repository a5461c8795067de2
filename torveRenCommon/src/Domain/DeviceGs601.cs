using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

/// <summary>
/// Output, trip-end and authentication switches for this device type. Plain bools with no BSON
/// attributes, so every flag is always stored and defaults to false.
/// </summary>
public class DeviceGs601 {
    /// <summary>
    ///     Ignition and movement won't change the output
    /// </summary>
    public bool IsOutputOff { get; set; }

    /// <summary>
    ///     Indicates whether or not sending "End of Journey (EOT)" is automatic when parking the vehicle
    ///     false = Sending the EOT when parking the vehicle is automatic.
    ///     true = Sending the EOT when parking the vehicle is not automatic.
    /// </summary>
    public bool IsAutomaticFinalization { get; set; }

    /// <summary>
    ///     false – Starting status/End of Journey (SOT/EOT) can be sent once there has been valid authentication from either
    ///     reader or device.
    ///     true – Starting status/End of Journey (SOT/EOT) can be sent without authentication by pressing the button on the
    ///     device.
    /// </summary>
    public bool IsPressedButtonWithoutAuhentication { get; set; }

    /// <summary>
    ///     Sending driver authentication without using ignition or movement is not compulsory when this setting is equal to a
    ///     value of 1.
    ///     0 = Sending driver authentication through authentication (RFID) is compulsory so as not to trigger an antitheft
    ///     event.
    ///     1 = Sending driver authentication through authentication (RFID) is not compulsory.
    /// </summary>
    public bool IsAntiTheftOff { get; set; }

    /// <summary>
    ///     Ending status/End of Journey (EOT) can be sent regardless of RFID authentication.
    ///     false = After this setting has been justified, if the driver starts the journey (SOT) with or without authentication
    ///     (RFID), the End of Journey (EOT) is only enabled if he authenticates from reader or device.
    ///     true = The End of Journey (EOT) can be sent without authentication by passing the RFID or pressing the device
    ///     button.
    /// </summary>
    public bool IsNoAuthenticationForEndOfJournuey { get; set; }
}

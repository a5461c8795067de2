/*
 * Describes one campaign record for a user, with three phone lines and a creation time. From these
 * it derives a joined phone list, an expiry flag and a day-first date string.
 */
using System;
using System.Collections.Generic;
using _torveRen.Resources.Erp.Sales;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Data.General;

public class CampaignData
{
    public string ID_User { get; set; }
    public string UserName { get; set; }
    public string Mobileline { get; set; }
    public string Landline { get; set; }
    public string Workline { get; set; }
    /// <summary>
    /// Joins the non-empty lines in the order landline, mobile, work, separated by " | ". With no
    /// line filled it returns the resource text NoPhoneRegistered. All three properties must be
    /// non-null, since Length is read directly.
    /// </summary>
    public string Phones
    {
        get
        {
            List<string> phone = new();

            if (Landline.Length > 0)
                phone.Add(Landline);

            if (Mobileline.Length > 0)
                phone.Add(Mobileline);

            if (Workline.Length > 0)
                phone.Add(Workline);

            if (phone.Count > 0)
                return string.Join(" | ", phone);
            return After.NoPhoneRegistered;

        }
    }

    /// <summary>
    /// True once more than seven days have passed since CreationTime. Example: a record created on
    /// the 1st at noon counts as expired after noon on the 8th.
    /// </summary>
    public bool HasExpired => CreationTime.AddDays(7) < DateTimeUtil.UtcNow;

    public string CreationDate => CreationTime.ToString("dd/MM/yyyy");
    public DateTime CreationTime { get; set; }
}

/*
 * Handles a tracer device logging in. It syncs the device's latest license expiration with the
 * reported one, writes firmware and license changes through the IDevice proxy, and may email a
 * notice that the license changed. The user and company come in as delegates and are invoked only
 * when a notice is about to be sent. CheckNewOverflowLog sends an overflow log notice to a fixed
 * recipient list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Email;
using _torveRen.Common.Data.Device;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Common.Utilities;
using _torveRen.Common.Enumerator;

namespace _torveRen.Data.Services.Gateway
{
    public class DeviceService
    {
        private readonly IDevice _prx;

        public DeviceService(IDevice device)
        {
            _prx = device;
        }

        /// <summary>
        /// Returns false when nothing changed and nothing was written. Returns true once
        /// UpdateTracer has been called, whether or not an email follows.
        /// </summary>
        public bool TracerLogin(Device device, string firmware, string gsmFirmware, DateTime loginDateTime, DateTime? lastExpDateTime, Func<User> getUser, Func<User, Company> getCompany)
        {
            var updateLicense = false;
            DeviceLicense deviceLicense = null;

            if (lastExpDateTime != null)
            {
                device.LicenseHistory ??= new List<DeviceLicense>();

                // The entry with the latest RequestDateTime is treated as the current license. It
                // is edited in place, so the history passed to UpdateTracer carries the change.
                deviceLicense = device.LicenseHistory?.OrderBy(x => x.RequestDateTime).LastOrDefault();

                // True when there is no license, because null differs from any value, or when the
                // latest expiration differs from the reported one. When lastExpDateTime is null,
                // this block is skipped and the value stays false.
                updateLicense = deviceLicense?.ExpirationDateTime != lastExpDateTime.Value;

                if (updateLicense)
                {
                    if (deviceLicense == null)
                    {
                        device.LicenseHistory.Add(new DeviceLicense() { ExpirationDateTime = lastExpDateTime, LicenseType = EnumLicenseType.Active });
                    }
                    else
                    {
                        deviceLicense.ExpirationDateTime = lastExpDateTime.Value;
                    }
                }
            }

            if (device.Tracer.FirmwareVersion == firmware && device.Tracer.GsmVersion == gsmFirmware && !updateLicense)
                return false;

            _prx.UpdateTracer(device.ID_String, firmware, gsmFirmware, loginDateTime, updateLicense ? device.LicenseHistory : null);

            // A notice goes out only when an existing license was changed and still has days left.
            // A newly added license leaves deviceLicense null, and a DaysRemaining of 0 also
            // returns here.
            if (!updateLicense || deviceLicense == null || deviceLicense.DaysRemaining == null || deviceLicense.DaysRemaining <= 0)
                return true;

            var user = getUser();

            var userEmails = new List<string>();

            // These extra recipients are added only for users flagged IsRendavioCompany.
            if (user.IsRendavioCompany)
            {
                userEmails.Add("fleet-team@partner.example");
                userEmails.Add("contact.one@partner.example");
                userEmails.Add("contact.two@partner.example");
                userEmails.Add("contact.three@partner.example");
            }

            var cc = new List<string>();
            cc.Add("licenses@vendor.example");
            
            // When the user's email is blank, no notice is sent at all, even if the extra
            // recipients above were filled in.
            if (!string.IsNullOrWhiteSpace(user.Email))
                Sender.SendLicenseExpirationChanged(getCompany.Invoke(user), user, device, user.Name, user.Email, userEmails, cc, deviceLicense.DaysRemaining?.ToString());

            return true;
        }

        public void CheckNewOverflowLog(Company company, Device device, BelbeVikFlowLog overflowLog)
        {
            // Nothing is checked first: every call sends the notice to this one fixed recipient.
            var dev = new List<string>() { "dev@vendor.example" };

            Sender.SendTracerOverflowIndex(company, device, overflowLog, dev); 
        }
    }
}

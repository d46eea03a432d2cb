/*
 * Exception carrying a service StatusCode; creating one for a known code also posts a localized
 * error message to the application's message list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LicenseManagerUI.Localizer;
using LicenseManagerUI.Models;
using UtilsLib.ApiWorks.Contracts;

namespace LicenseManagerUI.Helpers
{
    public class ServiceException : Exception
    {
        public StatusCode StatusCode;
        private readonly Dictionary<StatusCode, LocalizationStringId> errorDictionary = new Dictionary<StatusCode, LocalizationStringId>
        {
            { StatusCode.ServerError, LocalizationStringId.ServerErrorErrorMessage },
            { StatusCode.NotAllowed, LocalizationStringId.NotAllowedErrorMessage },
            { StatusCode.Unauthorized, LocalizationStringId.UnauthorizedErrorMessage },
            { StatusCode.NoConnection, LocalizationStringId.NoConnectionErrorMessage },
        };

        public ServiceException(StatusCode statusCode)
        {
            // Codes missing from the dictionary still construct normally but post no message.
            if (errorDictionary.ContainsKey(statusCode))
            {
                ModelBase<Application>.Instance.Messages.Add(new ServerMessage
                {
                    Message = LocalizationHelper.GetLocalizedText(errorDictionary[statusCode]),
                    Type = WarningLevel.Error
                });
            }

            StatusCode = statusCode;
        }

        public static ServiceException DecodeError(int operationStatus)
        {
            // Treats operationStatus as bit flags and returns the first StatusCode, in
            // Enum.GetValues order sorted by value, that shares a set bit with it; a status of
            // zero, or one matching no code, yields ServerError.
            foreach (var item in Enum.GetValues(typeof(StatusCode)).Cast<StatusCode>())
            {
                if ((operationStatus & (int)item) != 0)
                {
                    return new ServiceException(item);
                }
            }

            // This situation is not expected
            return new ServiceException(StatusCode.ServerError);
        }
    }
}

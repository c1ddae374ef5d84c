/*
 * Models for commitent and work-rule operations. ChangeWorkRuleResponse is filled through its
 * Error or Success methods. CommitentRequest names a person by pinfl and a company by tin, and
 * PersonDataRequest and PersonDataResponse look up commitent status for a list of pinfls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenreZo.Library.Enums;

namespace ZenreZo.Library.Models.ApiModels.SelfEmploymentCommintent
{
    public class ChangeWorkRuleResponse
    {
        public bool IsSuccess { get; set; } = true;
        public string Message { get; set; } = "";
        public string FromWorkRuleId { get; set; } = "";
        public string FromWorkRule { get; set; } = "";
        public string ToWorkRule { get; set; } = "";

        /// <summary>
        /// Sets IsSuccess to false and stores the message; the work-rule fields keep their earlier
        /// values.
        /// </summary>
        public void Error(string message)
        {
            IsSuccess = false;
            Message = message;
        }

        /// <summary>
        /// Leaves Message unchanged, so a message set by an earlier Error call survives a later
        /// Success call.
        /// </summary>
        public void Success(string fromId, string from, string to)
        {
            IsSuccess = true;
            FromWorkRule = from;
            ToWorkRule = to;
            FromWorkRuleId = fromId;
        }
    }

    public class CommitentRequest
    {
        public string pinfl { get; set; } = "";
        public string companyTin { get; set; } = "";
        public string regSource { get; set; } = "";
        public List<string> requestedTins { get; set; } = new List<string>();
        public CommitentRequest()
        {
        }

        /// <summary>
        /// reqTins is stored by reference, so later changes to the caller's list show here;
        /// UpdateDate is not set and stays false.
        /// </summary>
        public CommitentRequest(string pinfl, string companyTin, string regsource, List<string> reqTins, bool isCreateCommintent)
        {
            this.pinfl = pinfl;
            this.companyTin = companyTin;
            regSource = regsource;
            requestedTins = reqTins;
            IsCreateCommintent = isCreateCommintent;
        }
        public bool IsCreateCommintent { get; set; }
        public bool UpdateDate { get; set; }
    }

    public class PersonDataRequest
    {
        public string Tin { get; set; }
        public List<string> Pinfls { get; set; }
    }

    public class PersonDataResponse
    {
        public string Pinfl { get; set; }
        public bool IsCommitent { get; set; }
        public SelfEmploymentStep SelfEmploymentStep { get; set; }
        public DateTime? CommitentCreateDate { get; set; }
    }
}

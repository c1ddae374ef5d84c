/*
 * Describes a document signing key with its signature data and status, and the request that
 * submits a signature for a key. The request carries the same signature values as the response
 * under different property names, so the two do not line up by name.
 */
using System;
using ZenreZo.Library.Enums;

namespace ZenreZo.Library.Models.ApiModels.Terms
{
    public class SignKeyResponse
    {
        public Guid Key { get; set; }

        public string Pkcs7_64 { get; set; } = string.Empty;

        public string SignSerialNumber { get; set; } =  string.Empty;

        public string SignatureHex { get; set; } = string.Empty;

        public string Owner { get; set; } = string.Empty;

        public DateTime CreateDate { get; set; }

        public DateTime ExpireDate { get; set; }

        public DateTime? SignDate { get; set; }

        public ContractStatus ContractStatus { get; set; }
    }

    public class SignDocumentRequest
    {
        public Guid Key { get; set; }

        public string domain { get; set; } = "";

        public string Pkcs7_64 { get; set; } = "";

        public string Signer_serial_number { get; set; } = "";

        public string Signature_hex { get; set; } = "";

        public string Owner { get; set; } = "";
    }
}

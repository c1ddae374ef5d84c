/*
 * Models bank transactions in three shapes: a create model, a view model that adds payment
 * progress, and a send request that wraps the view model with an amount and a partner flag.
 * BankTransactionModel derives its check list and outstanding sum from stored fields on every
 * read.
 */
using System;
using System.Collections.Generic;
using ZenreZo.Library.Enums;

namespace ZenreZo.Library.Models.ApiModels.Transactions
{
    public class BankTransactionCreateModel
    {
        public int Id { get; set; }

        public DateTime DateFrom { get; set; }

        public DateTime DateTo { get; set; }

        public long Amount { get; set; }

        public int TransactionCount { get; set; }

        public string? FromData { get; set; }

        public string? ToData { get; set; }

        public BankTransactionStatus Status { get; set; }

        public string? YandexInvoiceId { get; set; }

        public string? CompanyInvoiceId { get; set; }

        public string? CheckDatas { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime? SendDate { get; set; }

        public DateTime? FinishedDate { get; set; }

        /// <summary>
        /// Nullable, so a record may stand alone or refer to a parent by id.
        /// </summary>
        public int? ParentId { get; set; }
    }

    public class BankTransactionModel
    {
        public int Id { get; set; }

        public int Index { get; set; }

        public DateTime DateFrom { get; set; }

        public DateTime DateTo { get; set; }

        public long Amount { get; set; }

        public string? FromData { get; set; }

        public string? ToData { get; set; }

        public int TransactionCount { get; set; }

        public BankTransactionStatus Status { get; set; }

        public long Payed { get; set; }

        public string? YandexInvoiceId { get; set; }

        public string? CompanyInvoiceId { get; set; }

        public string? CheckDatas { get; set; }

        /// <summary>
        /// Splits CheckDatas on semicolons, drops empty pieces and builds a new list on each read;
        /// for example, "a;;b;" gives ["a", "b"], and null or empty gives an empty list.
        /// </summary>
        public List<string> CheckDataInfos => string.IsNullOrEmpty(CheckDatas) ? new List<string>() : CheckDatas.Split(';').Where(w => !string.IsNullOrEmpty(w)).ToList();

        public DateTime CreateDate { get; set; }

        public DateTime? SendDate { get; set; }

        public DateTime? FinishedDate { get; set; }

        /// <summary>
        /// Outstanding amount, recomputed on each read: Amount 1000 and Payed 300 give 700, and a
        /// Payed above Amount gives a negative value.
        /// </summary>
        public long MustPayed => Amount - Payed;
    }

    public class BankTransactionSendRequest
    {
        public bool WithPartner { get; set; }

        public long Amount { get; set; }

        public BankTransactionModel Model { get; set; } = new();
    }
}

/*
 * Models for the taxi park list and its side data. GetTaxiParkModel wraps a page of
 * GetTaxiParkItem rows with totals in ParkCounts, and each row derives its display strings,
 * balance colour and spaced phone from stored values on every read. MonthlyTransactionSummary and
 * the wallet history chain add formatted amounts for reports; in that chain, Root holds
 * TalnoRenWalletHistory items, and each item holds a Payment and a Clearing. TaxiParkCreateModal
 * is a creation form checked by DataAnnotations, with PhoneValidationAttribute supplying the phone
 * rule.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using ZenreZo.Library.Enums;
using ZenreZo.Library.Models.ApiModels.TalnorenPartners;

namespace ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks
{
    /// <summary>
    /// Count is set separately from TaxiParks, which stays null unless assigned, while Counts
    /// always starts as an empty ParkCounts.
    /// </summary>
    public class GetTaxiParkModel
    {
        public int Count { get; set; }
        public ParkCounts Counts { get; set; } = new ParkCounts();
        public List<GetTaxiParkItem> TaxiParks { get; set; }
        
    }

    public class ParkCounts
    {
        public int Total { get; set; }
        public int Active { get; set; }
        /// <summary>
        /// InActive and Delivery are derived: Total 50, Active 42 and Taxi 30 give InActive 8 and
        /// Delivery 20, so every park not counted as Taxi counts as Delivery.
        /// </summary>
        public int InActive { get { return Total - Active; } }
        public int Taxi { get; set; }
        public int Delivery { get { return Total - Taxi; } }
    }

    /// <summary>
    /// One park row; its decimal amounts are nullable, and the ToDisplay getters for OverDraft,
    /// Debt and Balance turn null into "0".
    /// </summary>
    public class GetTaxiParkItem
    {
        public GetTaxiParkItem() { }
        public GetTaxiParkItem(string name)
        {
            Name = name;
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public AppConfig Config { get; set; } = new AppConfig();
        public decimal? OverDraft { get; set; }
        /// <summary>
        /// Null gives "0"; any other value is grouped with no decimals, so -15000.4 shows as
        /// -15,000 under comma grouping.
        /// </summary>
        public string OverDraftToDisplay
        {
            get
            {
                if (OverDraft == null)
                    return "0";
                return $"{OverDraft:N0}";
            }
        }
        public decimal? Debt { get; set; }
        /// <summary>
        /// Gives the same result as OverDraftToDisplay, using the null-coalescing operator instead
        /// of an explicit check.
        /// </summary>
        public string DebtToDisplay { get { return $"{Debt ?? 0:N0}"; } }

        public decimal? Balance { get; set; }
        public bool TermsAccepted { get; set; }
        public bool IsCommitentSelfEmp { get; set; }
        public DateTime LastDebtUpdateDate { get; set; }
        public DateTime AddedDate { get; set; }
        /// <summary>
        /// LastDebtUpdateDate is not nullable, so an unset value formats as DateTime.MinValue with
        /// day, abbreviated month and year.
        /// </summary>
        public string LastDebtUpdateDateToDisplay { get { return LastDebtUpdateDate.ToString("dd MMM yyyy"); } }
        public string BalanceToDisplay
        {
            get
            {
                if (Balance == null)
                    return "0";
                return $"{Balance:N0}";
            }
        }

        /// <summary>
        /// A null Balance makes the lifted comparison false, so both null and zero give black, and
        /// only negative balances give red.
        /// </summary>
        public string BalanceColor
        {
            get
            {
                if (Balance < 0)
                    return "red";
                return "black";
            }
        }

        public string Sender_account { get; set; }
        public string Phone { get; set; }
        public string Domain { get; set; }

        public string PhoneDisplay {
            get
            {
                // Inserts spaces at indexes 4, 7, 11 and 14, each index counting the spaces
                // already added: "+111223334455" becomes "+111 22 333 44 55". Shorter values are
                // returned unspaced, and null returns an empty string.
                if (Phone?.Length >= 13)
                    return Phone.Insert(4, " ").Insert(7, " ").Insert(11, " ").Insert(14, " ");
                return Phone ?? string.Empty;
            }
        }
        
        /// <summary>
        /// Kept separate from Config.ConnectionString; nothing here keeps the two in step.
        /// </summary>
        public string ConnectionString { get; set; } = "";
        public TaxiParkConfigStep ConfigStep { get; set; }
        public TaxiParkStatus Status { get; set; }
        public bool IsActive { get; set; }
        public TaxiParkType Type { get; set; }
        /// <summary>
        /// Error starts null, and isBalanceFetchError and Error are set independently of each
        /// other.
        /// </summary>
        public bool isBalanceFetchError { get; set; }
        public BalanceError Error { get; set; }

    }

    public class BalanceError
    {
        public BalanceError()
        {

        }
        /// <summary>
        /// errorMessage is nullable, and the parameterless constructor leaves it null.
        /// </summary>
        public BalanceError(string message)
        {
            errorMessage = message;
        }
        public string? errorMessage { get; set; }
    }

    /// <summary>
    /// Per-park configuration strings and an optional store id; MultyStoreId stays null when not
    /// set.
    /// </summary>
    public class AppConfig
    {
        public string ConnectionString { get; set; }
        public string MultySecret { get; set; }
        public int? MultyStoreId { get; set; }
        public string ApplicationId { get; set; }

    }

    public class MonthlyTransactionSummary
    {
        /// <summary>
        /// Static, so one list is shared by every instance and every caller; it holds two Russian
        /// labels, top-ups first and charges second.
        /// </summary>
        public static List<string> Label { get; set; } = new List<string>()
        {
            "Пополнения",
            "Списания"
        };

        public int Year { get; set; }
        public string Month { get; set; }
        public double? ChargeAmount { get; set; }
        /// <summary>
        /// String.Format writes a null argument as an empty string, so a null ChargeAmount shows as
        /// "" rather than "0". The other five ToDisplay getters in this class behave the same way.
        /// </summary>
        public string ChargeAmountToDisplay
        {
            get
            {
                return String.Format("{0:N0}", ChargeAmount);
            }
        }

        public double? FillAmount { get; set; }
        public string FillAmountToDisplay
        {
            get
            {
                return String.Format("{0:N0}", FillAmount);
            }
        }
        public decimal? FillCommissionUp { get; set; }
        public string FillCommissionUpToDisplay
        {
            get
            {
                return String.Format("{0:N0}", FillCommissionUp);
            }
        }
        public decimal? FillCommissionDown { get; set; }

        public string FillCommissionDownToDisplay
        {
            get
            {
                return String.Format("{0:N0}", FillCommissionDown);
            }
        }


        public decimal? ChargeCommissionUp { get; set; }
        public string ChargeCommissionUpToDisplay
        {
            get
            {
                return String.Format("{0:N0}", ChargeCommissionUp);
            }
        }

        public decimal? ChargeCommissionDown { get; set; }

        public string ChargeCommissionDownToDisplay
        {
            get
            {
                return String.Format("{0:N0}", ChargeCommissionDown);
            }
        }
    }

    /// <summary>
    /// [Required] rejects empty strings by default, so a new instance fails validation on Charge
    /// and Fill until both are given, while TaxiParkName passes with its "test" default.
    /// </summary>
    public class TalnorenChargeFillUpdateRequest
    {
        [Required]
        public string TaxiParkName { get; set; } = "test";

        [Required]
        public string Charge { get; set; } = "";

        [Required]
        public string Fill { get; set; } = "";

        public TalnorenChargeFillUpdateRequest()
        {

        }

        /// <summary>
        /// Only charge and fill are coalesced to empty strings; a null name is stored as null.
        /// </summary>
        public TalnorenChargeFillUpdateRequest(string name, string charge, string fill)
        {
            TaxiParkName = name;
            Charge = charge ?? "";
            Fill = fill ?? "";
        }
    }

    /// <summary>
    /// One wallet history entry with lower-case property names; both amount and balance are divided
    /// by 100 for display.
    /// </summary>
    public class TalnoRenWalletHistory
    {
        public string id { get; set; }
        public decimal? amount { get; set; }
        public string AmountToDisplay
        {
            get
            {
                if (amount == null)
                    return "0";
                // Divides by 100 before grouping with no decimals: 150000 shows as 1,500 under
                // comma grouping, and 12345 shows as 123.
                return String.Format("{0:N0}", amount / 100);
            }
        }
        public string type { get; set; }
        public double? balance { get; set; }
        public string BalanceToDisplay
        {
            get
            {
                if (balance == null)
                    return "0";
                return String.Format("{0:N0}", balance / 100);
            }
        }
        public string note { get; set; }
        public DateTime? added_on { get; set; }
        public DateTime? updated_on { get; set; }
        public string Month
        {
            get
            {
                if (added_on != null)
                {
                    // Names the month before added_on in the current culture, so an entry added in
                    // March gives February; without added_on the result is empty.
                    return added_on.Value.AddMonths(-1).ToString("MMMM");
                }
                return "";
            }
        }
        public string timeToDisplay
        {
            get
            {
                // Prefers updated_on, falls back to added_on, and returns a fixed Russian
                // placeholder when neither is set.
                if (updated_on != null)
                {
                    return updated_on.Value.ToString("HH:mm");
                }
                else if (added_on != null)
                {
                    return added_on.Value.ToString("HH:mm");
                }
                else
                {
                    return "Неизвестный";
                }
            }
        }

        public string dateToDisplay
        {
            get
            {
                // Uses the same order as timeToDisplay, updated_on first and then added_on, but
                // with day, abbreviated month, year and time.
                if (updated_on != null)
                {
                    return updated_on.Value.ToString("dd MMM yyyy HH:mm");
                }
                else if (added_on != null)
                {
                    return added_on.Value.ToString("dd MMM yyyy HH:mm");
                }
                else 
                {
                    return "Неизвестный";
                }
            }
        }
        public Payment payment { get; set; }
        public Clearing clearing { get; set; }
    }

    public class Payment
    {
        public decimal? total_amount { get; set; }
        /// <summary>
        /// Unlike the wallet amounts, total_amount is not divided by 100 before formatting; null
        /// gives "0".
        /// </summary>
        public string Total_AmountToDisplay
        {
            get
            {
                if (total_amount == null)
                {
                    return "0";
                }
                return $"{total_amount:N0}";
            }
        }
        public TransactionStatus status { get; set; }
    }

    public class Clearing
    {
        public string purpose_code { get; set; }
        /// <summary>
        /// amount is a non-nullable long with no display helper, so it reads as 0 when absent.
        /// </summary>
        public long amount { get; set; }
        public string receipt_url { get; set; }
        public string details { get; set; }

        public ClearingRecieptInfo receipt_info { get; set; }
    }

    public class ClearingRecieptInfo
    {
        public string official_name { get; set; }
    }

    /// <summary>
    /// Wraps a success flag and the wallet history list; data stays null unless set.
    /// </summary>
    public class Root
    {
        public bool success { get; set; }
        public List<TalnoRenWalletHistory> data { get; set; }
    }

    /// <summary>
    /// Name, Domain and ConnectionString are required and reject empty strings; Phone may be left
    /// empty but otherwise must pass PhoneValidation.
    /// </summary>
    public class TaxiParkCreateModal
    {
        [Required(ErrorMessage = "Имя обязательно для заполнения")]
        public string Name { get; set; }

        [Required(ErrorMessage = "Domain обязательно для заполнения")]
        public string Domain { get; set; }

        [Required(ErrorMessage = "Имя базы данных обязательно для заполнения")]
        public string ConnectionString { get; set; }

        [Required]
        public TaxiParkType Type { get; set; }

        [PhoneValidation(ErrorMessage = "Номер телефона должен состоять из 9 цифр")]
        public string Phone { get; set; }
    }

    public class PhoneValidationAttribute : ValidationAttribute
    {
        public override bool IsValid(object value)
        {
            string? phoneNumber = value as string;

            // Null, empty and non-string values pass, because as string yields null for a
            // non-string. Otherwise the whole value must be exactly nine digits, so 123456789
            // passes while 12345678 or +123456789 fail.
            return string.IsNullOrEmpty(phoneNumber) || Regex.IsMatch(phoneNumber, @"^\d{9}$");
        }
    }
}

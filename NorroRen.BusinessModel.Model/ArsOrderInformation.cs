/*
 * Holds one ARS order identified by RtrsControlNum, with its one-letter type and entity codes and
 * its optional rate and par amounts. It also turns the two codes into readable labels.
 */
using System;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class ArsOrderInformation
    {
        /// <summary>
        /// The properties read and write these backing fields directly, with no validation, and the
        /// three numeric fields stay null until set.
        /// </summary>
        private string _rtrsControlNum;
        private string _orderType;
        private string _orderEntity;
        private double? _orderIntRate;
        private double? _orderParAmount;
        private double? _orderFilledPar;

        public string RtrsControlNum
        {
            get => _rtrsControlNum;
            set => _rtrsControlNum = value;
        }

        public string OrderType
        {
            get => _orderType;
            set => _orderType = value;
        }

        public string OrderEntity
        {
            get => _orderEntity;
            set => _orderEntity = value;
        }

        public double? OrderIntRate
        {
            get => _orderIntRate;
            set => _orderIntRate = value;
        }

        public double? OrderParAmount
        {
            get => _orderParAmount;
            set => _orderParAmount = value;
        }

        public double? OrderFilledPar
        {
            get => _orderFilledPar;
            set => _orderFilledPar = value;
        }

        /// <summary>
        /// Matching is case-sensitive, so a lowercase "b", a null and any other unlisted code all
        /// fall to the literal fallback text "Oops".
        /// </summary>
        public string OrderTypeFormatted
        {
            get
            {
                switch (_orderType)
                {
                    case "B":
                        return "Buy";
                    case "S":
                        return "Sell";
                    case "O":
                        return "Hold";
                    default:
                        return "Oops";
                }
            }
        }

        /// <summary>
        /// This follows the same case-sensitive mapping as OrderTypeFormatted; the three labels are
        /// the same texts the search form's participant summary uses.
        /// </summary>
        public string OrderEntityFormatted
        {
            get
            {
                switch (_orderEntity)
                {
                    case "I":
                        return "Investor";
                    case "P":
                        return "Program Dealer";
                    case "C":
                        return "Issuer/Conduit Borrower";
                    default:
                        return "Oops";
                }
            }
        }
    }
}

/*
 * Holds one outgoing text message with its sender and recipients, normalises them as they are set,
 * and hands them to a gateway chosen at construction. Recipients are reduced to digits and
 * prefixed with the country code, either as one number or as a comma-separated list. The sender is
 * cut to 11 characters and the body length gives a page count. Send and CheckCreditBalance only
 * delegate to the gateway.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ApplicationEngine
{
    public class SMSUtility
    {
        #region //CONSTANT
        const int MAX_SENDER_XTER = 11;
        private const int XTER_PER_PAGE = 160;

        private const int MAXIMUM_MESSAGE_XTER = 800;//maximum SMS body length

        #endregion

        #region // CONSTRUCTORS
        public SMSUtility()
        {
            // Every constructor chains here, so the gateway at index 0 is always the one in use.
            Gateway = SelectGateway();
        }
        
        public SMSUtility(string dstNumbers) : this()
        {
            _destinationNumbers = ValidateDestinationNumbers(dstNumbers);
            // The count is taken after normalisation, so entries dropped from a list are not
            // counted.
            _dstNumCount = CountNumbers(_destinationNumbers);
        }

        //Constructor with 3 parameters
        public SMSUtility(string Sender, string dstNumbers, string Msg) : this(dstNumbers)
        {
            // The sender is stored without the setter's truncation, but the getter still cuts it
            // to 11 characters before Send uses it.
            _senderID = Sender;
            _messageBody = Msg;
        }
        #endregion 

        #region // PROPERTIES

        public string SenderID
        {
            get //Truncation avoids Exceptions
            {
                // A 14-character sender such as "ABCDEFGHIJKLMN" is returned as "ABCDEFGHIJK"; a
                // null sender throws here.
                if (_senderID.Length > MAX_SENDER_XTER) //11
                {
                    return _senderID.Substring(0, MAX_SENDER_XTER);
                }
                else
                {
                    return _senderID;
                }
            }
            set
            {
                if (value.Length > MAX_SENDER_XTER) //11
                {
                    _senderID = value.Substring(0, MAX_SENDER_XTER);
                }
                else
                {
                    _senderID = value;
                }
            }
        }

        /// <summary>
        /// Normalises any input numbers
        /// </summary>
        public string DestinationNumbers
        {
            get
            {
                return _destinationNumbers;
            }
            set
            {
                _destinationNumbers = ValidateDestinationNumbers(value);
            }
        }

        /// <summary>
        /// Normalised Mesaages
        /// </summary>
        public string MessageBody
        {
            get { return _messageBody; }
            set
            {
                _messageBody = value;
            }
        }

        public int Pages
        {
            // Rounds up with integer division: 160 characters give 1 page and 161 give 2. An empty
            // body still gives 1, because (0 - 1) / 160 truncates to 0.
            get { return (_messageBody.Length - 1) / XTER_PER_PAGE + 1; }
        }

        ///
        /// Destination count 
        /// 
        public int DestinationNumbersCount
        {
            get
            {
                // Recounted on every read, so it follows changes made through the
                // DestinationNumbers setter.
                _dstNumCount = CountNumbers(DestinationNumbers);
                return _dstNumCount;
            }
        }

        #endregion // END PROPERTIES

        #region // METHODS
        /// <summary>
        /// Normalises a single number or a comma separated list of numbers.
        /// </summary>
        public string ValidateDestinationNumbers(string inputNumbers)
        {
            // A string with no comma is treated as one number and reduced to digits with the
            // country code. A list goes through RemoveInvalidCharacter, which also drops entries
            // holding no digits.
            if (CountNumbers(inputNumbers) == 1)
            {
                return FormatNumber(inputNumbers);
            }
            else
            {
                return RemoveInvalidCharacter(inputNumbers);
            }
        }

        public int CountNumbers(string inputNumbers)
        {
            //this method assumes that the number are separated by ','.
            if (inputNumbers.Contains(','))
            {
                // Every comma splits, so empty entries count too: "1,,2" counts 3. A string with
                // no comma, even an empty one, counts 1.
                string[] numbers = inputNumbers.Split(',');
                return numbers.Length;
            }
            else
            {
                return 1;
            }
        }
        #endregion // END METHODS

        #region I helper Methods

        /// <summary>
        /// Keeps the digits of a number and prefixes the country code
        /// (Nigerian numbers by default).
        /// </summary>
        private string FormatNumber(string inputNumber, string CountryCode="234")
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in inputNumber)
            {
                if (Char.IsDigit(c))
                {
                    sb.Append(c);
                }
            }
            // A number with no digits becomes an empty string rather than a bare country code. For
            // example, "0803-123 4567" keeps "08031234567" and becomes "2348031234567".
            if (sb.ToString().Trim() == "")
            {
                return "";
            }
            else
            {
                return AppendCountryCode(sb.ToString().Trim(), CountryCode);
            }
        }

        private string RemoveInvalidCharacter(string inputNumber)
        {
            string[] numbers = inputNumber.Split(',');
            StringBuilder sb = new StringBuilder();
            foreach (string num in numbers)
            {
                if (num.Trim() == "")
                {
                    //skipping
                }
                else
                {
                    string tempnum = FormatNumber(num, "234");
                    if (tempnum.Trim() == "")
                    {
                        continue;
                    }
                    else
                    {
                        // Each kept number is followed by a comma and the last comma is removed
                        // below, so "0803 1234567, abc" yields "2348031234567".
                        sb.AppendFormat("{0},", tempnum);
                    }
                }
            }
            string value = sb.ToString().Trim();
            if (value.EndsWith(","))
            {
                value = value.Remove(value.LastIndexOf(','));
            }
            return value;

        }//end method

        public string AppendCountryCode(string number, string code)
        {
            //remove first zero and append 234-country code
            string num = number;
            // A number already starting with the code is kept as is. Otherwise one leading zero is
            // dropped before the code is prefixed, so "08031234567" and "8031234567" both become
            // "2348031234567". The number must be non-empty.
            if (num.StartsWith(code))
            {
                return num;
            }
            if (number[0] == '0')
            {
                num = number.Remove(0, 1);
            }
            num = code + num;
            return num;
        }
        #endregion

        #region I Gateway Selection
        public  ISendSMS SelectGateway(int GWindex=0)
        {
            // Index 0 builds the gateway with credentials from ThisApplication; any other index
            // builds the other gateway with its default constructor arguments.
            if (GWindex ==0)
            {
                return new SMSGatewayXwireless(ThisApplication.SMS_UserName(), ThisApplication.SMS_Password());
            }
            else
            {
                return new SMSGatewayVianett();
            }
        }
        #endregion

        #region ISendSMS Members

        public SMSResult Send()
        {
            return Gateway.sendSMS(SenderID, DestinationNumbers, MessageBody);
        }

        public SMSResult CheckCreditBalance()
        {
            return Gateway.CheckCreditBalance();
        }
        #endregion

        // private fields
        private int _dstNumCount = 0;
        private string _senderID = "";
        private string _destinationNumbers = "";
        private string _messageBody = "";

        private ISendSMS Gateway;
    }
}

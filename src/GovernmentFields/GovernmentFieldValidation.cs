using System;
using System.Text;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using System.Globalization;
using Sage.AOF;
using Sage.Data.AOF;
using Sage.Messaging;

namespace Sage.Business.Shared.GovernmentFields
{
  /// <summary>
  /// Government field validation code
  /// </summary>
  [ComVisible(true)]
  public class GovernmentFieldValidation
  {
    #region Constructors
    /// <summary>
    /// Empty constructor.
    /// </summary>
    public GovernmentFieldValidation()
    {
    }
    #endregion // Constructors

    #region Properties
    /// <summary>
    /// Read-only. Provides information on an error condition.
    /// </summary>
    public string ErrorInfo
    {
      get
      {
        return this._errorInfo;
      }
    }

    /// <summary>
    /// Read-only formatted Social Insurance Number.
    /// </summary>
    public string FormattedSin
    {
      get
      {
        return this._formattedSin;
      }
    }
    #endregion // Properties

    #region Public Methods
    /// <summary>
    /// Check if specified routing number is valid.
    /// </summary>
    public bool IsValidBankRoutingNumber(long routingNumber)
    {
      try
      {
        // Leading zeros are lost when converting the number, so a routing number starting with 0
        // gives eight characters and fails the length check.
        string fullRoutingString = Convert.ToString(routingNumber, 10);
        return this.IsValidBankRoutingNumber(fullRoutingString);
      }
      catch (Exception ex)
      {
        this._errorInfo = ex.Message;
        return false;
      }
    }

    /// <summary>
    /// Check if specified routing number is valid.
    /// </summary>
    public bool IsValidBankRoutingNumber(double routingNumber)
    {
      try
      {
        // This conversion uses the current culture. A fractional value gains a decimal separator
        // and then fails the length or digit checks.
        string fullRoutingString = Convert.ToString(routingNumber);
        return this.IsValidBankRoutingNumber(fullRoutingString);
      }
      catch (Exception ex)
      {
        this._errorInfo = ex.Message;
        return false;
      }
    }

    /// <summary>
    /// Check if specified routing number is valid.
    /// </summary>
    /// <param name="fullRoutingNumber">The full routing number including institute ID and transit number
    /// without any space characters.</param>
    public bool IsValidBankRoutingNumber(string fullRoutingNumber)
    {
      // Callers must pass a non-null string, because this check runs outside the try block.
      if (fullRoutingNumber.Length != 9)
      {
        this._errorInfo = _errorInvalidRoutingNumber;
        return false;
      }

      try
      {
        // A non-digit throws FormatException, which is caught below and becomes ErrorInfo.
        int checkNumber = Convert.ToInt32(fullRoutingNumber.Substring(fullRoutingNumber.Length - 1, 1), 10);
        string numString = fullRoutingNumber.Substring(0, fullRoutingNumber.Length - 1);

        // The weights repeat 3, 7, 1 by position. Position 0 gets 3, position 1 gets 7, and
        // position 7 gets 7.
        int[] numberWeights = new int[3] { 3, 7, 1 };
        int numberWeightsLength = numberWeights.Length;

        int sum = 0;
        // numString is always eight characters here, so the loop covers positions 0 to 7.
        for (int i = 8 - numString.Length; i < 8; ++i)
        {
          sum += Convert.ToInt32(numString.Substring(i, 1)) * numberWeights[i % numberWeightsLength];
        }

        // For 12345678 the weighted sum is 150. 150 % 10 = 0 gives 10, which maps to 0, so
        // 123456780 is valid.
        int checkNumberTest = 10 - (sum % 10);
        if (checkNumberTest == 10)
        {
          checkNumberTest = 0;
        }

        if (checkNumberTest != checkNumber)
        {
          this._errorInfo = string.Format(CultureInfo.InvariantCulture, _errorCheckDigit, checkNumberTest);
          return false;
        }
      }
      catch (Exception ex)
      {
        this._errorInfo = ex.Message;
        return false;
      }

      return true;
    }

    /// <summary>
    /// Check if the given business number is valid.
    /// </summary>
    public bool IsValidBusinessNumber(string businessNumber)
    {
      // The length test must come first so the Substring calls cannot run past the end. The
      // expected layout is nine digits, then "RP" in either case, then four digits.
      if (businessNumber.Length != 15
          || !this.IsNumber(businessNumber.Substring(0, 9))
          || !this.IsNumber(businessNumber.Substring(11, 4))
          || string.Compare(businessNumber.Substring(9, 2), "RP", true, CultureInfo.InvariantCulture) != 0)
      {
        this._errorInfo = _errorInvalidBusinessNumber;
        return false;
      }

      string sBase = businessNumber.Substring(0, 9);
      try
      {
        // The first nine digits are checked with the SIN check digit rule. A base starting with 0
        // falls below the SIN range and is rejected. On success FormattedSin holds the formatted
        // base.
        return this.IsValidSin(ConvertSinStringToInt(sBase));
      }
      catch (GovernmentFieldValidationException ex)
      {
        this._errorInfo = ex.Message;
        return false;
      }
    }

    /// <summary>
    /// Check if the given Social Insurance Number is a valid Canadian SIN.
    /// </summary>
    public bool IsValidSin(string sin)
    {
      try
      {
        // First make the string into an int.
        int unformattedSin = ConvertSinStringToInt(sin);
        return this.IsValidSin(unformattedSin);
      }
      catch (GovernmentFieldValidationException ex)
      {
        this._errorInfo = ex.Message;
        return false;
      }
    }

    /// <summary>
    /// Check if the given Social Insurance Number is a valid Canadian SIN.
    /// </summary>
    public bool IsValidSin(int sin)
    {
      // Only nine-digit values with a nonzero first digit can pass, since an int cannot keep a
      // leading zero.
      if (sin < 100000000 || sin > 999999999)
      {
        this._errorInfo = string.Format(CultureInfo.InvariantCulture, _errorImproperLength, _socialInsuranceNumber);
        return false;
      }

      try
      {
        // ValidCheckDigit reports a mismatch by throwing. The catch below turns that into
        // ErrorInfo.
        if (this.ValidCheckDigit(sin))
        {
          // FormattedSin changes only on success. After a failed call it still holds the previous
          // result, and ErrorInfo is never cleared.
          this._formattedSin = FormatSin(sin);
          return true;
        }
        return false;
      }
      catch (GovernmentFieldValidationException ex)
      {
        this._errorInfo = ex.Message;
        return false;
      }
    }

    /// <summary>
    /// Format a nine digit Social Insurance Number as 999-999-999.
    /// </summary>
    [ComVisible(false)]
    public static string FormatSin(int unformattedSin)
    {
      // Out-of-range values return an empty string instead of throwing.
      if (unformattedSin < 100000000 || unformattedSin > 999999999)
      {
        return "";
      }

      string formattedSin = Convert.ToString(unformattedSin, 10);

      StringBuilder sb = new StringBuilder(formattedSin);
      sb.Insert(3, "-");
      // The second dash goes at 7 because the first insert shifted the text. "123456789" becomes
      // "123-456789", then "123-456-789".
      sb.Insert(7, "-");

      return sb.ToString();
    }
    #endregion // Public Methods

    #region Private Methods
    /// <summary>
    /// Check if the given string is a numeric string.
    /// </summary>
    private bool IsNumber(string stringToCheck)
    {
      // An empty string counts as numeric. char.IsDigit accepts any Unicode decimal digit, not
      // only ASCII.
      foreach (char c in stringToCheck)
      {
        if (!char.IsDigit(c))
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Check the SIN to see if its check digit is valid.
    /// </summary>
    /// <param name="sin">Full sin number</param>
    private bool ValidCheckDigit(int sin)
    {
      // This relies on the caller's range check, so working is always exactly nine digits.
      string working = Convert.ToString(sin, 10);
      int odd = 0;
      int even = 0;
      int i = 0;
      int sumInt = 0;

      // Compute the last digit according to the Luhn algorithm.
      int originalCheckDigit = Convert.ToInt32(working.Substring(8, 1), 10);

      // First add up all the odd displayed numbers.
      for (i = 0; i <= 6; i += 2)
      {
        odd += Convert.ToInt32(working.Substring(i, 1), 10);
      }

      // now even
      for (i = 1; i <= 7; i += 2)
      {
        // Each doubled digit contributes the sum of its digits, so 7 doubles to 14 and adds 5.
        int doubledNum = Convert.ToInt32(working.Substring(i, 1), 10) * 2;
        string numString = Convert.ToString(doubledNum, 10);
        for (int j = 0; j < numString.Length; j++)
          even += Convert.ToInt32(numString.Substring(j, 1), 10);
      }

      // Now total those sums.
      string sumStr = Convert.ToString(odd + even, 10);

      // Now get the last number from that total.
      sumInt = Convert.ToInt32(sumStr.Substring(sumStr.Length - 1, 1), 10);
      int checkDigit = 0;

      // A total ending in 0 needs check digit 0, not 10. For 130692544 the sums are 15 and 21,
      // giving 36 and check digit 4, so it is valid.
      if (sumInt != 0)
      {
        checkDigit = 10 - sumInt;
      }

      if (checkDigit != originalCheckDigit)
      {
        throw new GovernmentFieldValidationException(string.Format(CultureInfo.InvariantCulture, _errorCheckDigit, checkDigit));
      }

      return true;
    }

    /// <summary>
    /// Check the SIN's original string.
    /// </summary>
    private int ConvertSinStringToInt(string sin)
    {
      // Trim only strips whitespace at the ends. Inner characters other than digits, spaces and
      // dashes are rejected.
      sin = sin.Trim();

      StringBuilder sb = new StringBuilder();

      for (int i = 0; i < sin.Length; i++)
      {
        string character = sin.Substring(i, 1);

        // get space or dash characters, but that is all
        if (!character.Equals(" ")
            && !character.Equals("-"))
        {
          if (!char.IsDigit(character.ToCharArray()[0]))
          {
            throw new GovernmentFieldValidationException(string.Format(CultureInfo.InvariantCulture, _errorNumbersOnly, _socialInsuranceNumber));
          }

          sb.Append(character);

          // Nine digits always fit in an int. The tenth digit fails here, before conversion.
          if (sb.Length > 9)
          {
            throw new GovernmentFieldValidationException(string.Format(CultureInfo.InvariantCulture, _errorImproperLength, _socialInsuranceNumber));
          }
        }
      }

      // Input with fewer than nine digits gets past this point but is later rejected by the range
      // check in IsValidSin(int).
      if (sb.Length == 0)
      {
        throw new GovernmentFieldValidationException(string.Format(CultureInfo.InvariantCulture, _errorImproperLength, _socialInsuranceNumber));
      }

      int ret = Convert.ToInt32(sb.ToString(), 10);

      return ret;
    }
    #endregion // Private Methods

    #region Private Members
    /// <summary>Resulting formatted SIN string.</summary>
    private string _formattedSin = "";

    /// <summary>Name of validated field for messages.</summary>
    private string _socialInsuranceNumber = "Social Insurance Number";

    /// <summary>Message for improper length or format found in validation.</summary>
    private string _errorImproperLength = "The {0} must be in the format 999 999 999.";

    /// <summary>Message for non-numeric character found in validation.</summary>
    private string _errorNumbersOnly = "The {0} must only contain numbers.";

    /// <summary>Message for incorrect check digit used in validation.</summary>
    private string _errorCheckDigit = "Incorrect check digit - the check digit should be {0}.";

    /// <summary>Message for incorrect business number format.</summary>
    private string _errorInvalidBusinessNumber = "Invalid Business Number format. The format should be 999999999RP9999";

    /// <summary>Message for Bank Routing Number.</summary>
    private string _errorInvalidRoutingNumber = "Invalid Bank Routing Number.";

    /// <summary>Status of last operation.</summary>
    private string _errorInfo = "";
    #endregion // Private Members
  } // end class GovernmentFieldValidation

  /// <summary>
  /// Exception encountered during a GovernmentFieldValidation operation.
  /// </summary>
  [ComVisible(false)]
  public class GovernmentFieldValidationException : Exception
  {
    /// <summary>
    /// Empty constructor.
    /// </summary>
    public GovernmentFieldValidationException()
      : base()
    {
    }

    /// <summary>
    /// Pass-through constructor.
    /// </summary>
    public GovernmentFieldValidationException(String message) : base(message)
    {
    }

    /// <summary>
    /// Pass-through constructor.
    /// </summary>
    public GovernmentFieldValidationException(String message, Exception innerException)
      : base(message, innerException)
    {
    }

    /// <summary>
    /// Pass-through constructor.
    /// </summary>
    protected GovernmentFieldValidationException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
  } // end class GovernmentFieldValidationException
} // end namespace Sage.Business.Shared.GovernmentFields

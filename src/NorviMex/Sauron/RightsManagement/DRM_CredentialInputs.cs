/*
 * Defines both sides of a credential request. Parameter classes describe what to ask for: each
 * subclass constructor fixes type to its own kind and fills defaults, and onInput holds a handler
 * that takes a CredentialsInputs. Input classes carry the answer back: an empty base, a mail and
 * password pair, and a PIN. A receiver gets the base type and must downcast it to the subclass
 * that matches the parameters' type.
 */
namespace NorviMex.Sauron.RightsManagement
{
    /// <summary>
    /// The argument is typed as the base class, so handlers cast it to
    /// MailAndPasswordCredentialsInputs or PinCredentialsInputs as needed.
    /// </summary>
    public delegate void CredentialsInputHandler(CredentialsInputs inputs);
    public enum   CredentialsType { NoCredentials, MailAndPassword, Pin }
    /**************************************************/
    /********************* Params *********************/
    /**************************************************/

    public class CredentialsParameters
    {
        /// <summary>
        /// Set by every subclass constructor to its own kind, which makes it the value to switch on
        /// before casting; the field stays public and writable.
        /// </summary>
        public CredentialsType          type;
        public CredentialsInputHandler  onInput;
        /// <summary>
        /// No constructor here assigns optional, so it stays false unless a caller sets it.
        /// </summary>
        public bool                     optional;
        public bool                     useHandTouch;
    }

    /// <summary>
    /// The three constructors differ only in whether onInput and useHandTouch are supplied. The
    /// parameterless one leaves onInput null.
    /// </summary>
    public class NoCredentialsParameters : CredentialsParameters
    {
        public NoCredentialsParameters()
        {
            type = CredentialsType.NoCredentials;
            onInput = null;
            useHandTouch = false;
        }

        public NoCredentialsParameters(CredentialsInputHandler onInput)
        {
            type = CredentialsType.NoCredentials;
            this.onInput = onInput;
            useHandTouch = false;
        }

        public NoCredentialsParameters(CredentialsInputHandler onInput, bool useHandTouch)
        {
            type = CredentialsType.NoCredentials;
            this.onInput = onInput;
            this.useHandTouch = useHandTouch;
        }
    }

    public class MailAndPasswordCredentialsParameters : CredentialsParameters
    {
        /// <summary>
        /// Falls back to 0, and linkToRegister to an empty string, whenever the constructor does
        /// not receive them.
        /// </summary>
        public int maxPasswordLength;
        public string linkToRegister;

        public MailAndPasswordCredentialsParameters()
        {
            type = CredentialsType.MailAndPassword;
            onInput = null;
            useHandTouch = false;
            maxPasswordLength = 0;
            linkToRegister = "";
        }

        /// <summary>
        /// This overload always sets useHandTouch to false; the next overload is the way to set it
        /// true.
        /// </summary>
        public MailAndPasswordCredentialsParameters(CredentialsInputHandler onInput, int maxPasswordLength = 0, string linkToRegister = "")
        {
            type = CredentialsType.MailAndPassword;
            this.onInput = onInput;
            useHandTouch = false;
            this.maxPasswordLength = maxPasswordLength;
            this.linkToRegister = linkToRegister;
        }

        public MailAndPasswordCredentialsParameters(CredentialsInputHandler onInput, bool useHandTouch, int maxPasswordLength = 0, string linkToRegister = "")
        {
            type = CredentialsType.MailAndPassword;
            this.onInput = onInput;
            this.useHandTouch = useHandTouch;
            this.maxPasswordLength = maxPasswordLength;
            this.linkToRegister = linkToRegister;
        }
    }

    public class PinCredentialsParameters : CredentialsParameters
    {
        /// <summary>
        /// Each of the three constructors defaults availableCharacters to the ten decimal digits
        /// and maxPinLength to 6 when they are not passed.
        /// </summary>
        public string availableCharacters;
        public int maxPinLength;

        public PinCredentialsParameters()
        {
            type = CredentialsType.Pin;
            onInput = null;
            useHandTouch = false;
            availableCharacters = "0123456789";
            maxPinLength = 6;
        }

        /// <summary>
        /// Like the mail overload, this one always sets useHandTouch to false.
        /// </summary>
        public PinCredentialsParameters(CredentialsInputHandler onInput, string availableCharacters = "0123456789", int maxPinLength = 6)
        {
            type = CredentialsType.Pin;
            this.onInput = onInput;
            useHandTouch = false;
            this.availableCharacters = availableCharacters;
            this.maxPinLength = maxPinLength;
        }

        public PinCredentialsParameters(CredentialsInputHandler onInput, bool useHandTouch, string availableCharacters = "0123456789", int maxPinLength = 6)
        {
            type = CredentialsType.Pin;
            this.onInput = onInput;
            this.useHandTouch = useHandTouch;
            this.availableCharacters = availableCharacters;
            this.maxPinLength = maxPinLength;
        }
    }


    /**************************************************/
    /*********************  Inputs ********************/
    /**************************************************/
    public class CredentialsInputs
    {
        /// <summary>
        /// Carries no data; subclasses add the fields for each kind of credential.
        /// </summary>
        public CredentialsInputs()
        {

        }
    }

    public class MailAndPasswordCredentialsInputs : CredentialsInputs
    {
        public string mail;
        public string password;

        /// <summary>
        /// Both fields start null, so readers must handle a missing mail or password.
        /// </summary>
        public MailAndPasswordCredentialsInputs()
        {
            mail = null;
            password = null;
        }

        public MailAndPasswordCredentialsInputs(string mail, string password)
        {
            this.mail = mail;
            this.password = password;
        }
    }

    public class PinCredentialsInputs : CredentialsInputs
    {
        public string pin;

        /// <summary>
        /// The pin starts null when no value is given.
        /// </summary>
        public PinCredentialsInputs()
        {
            pin = null;
        }

        public PinCredentialsInputs(string pin)
        {
            this.pin = pin;
        }
    }

}

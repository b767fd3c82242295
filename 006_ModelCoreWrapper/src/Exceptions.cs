/*
 * Three exception types each keep their text in private fields and override Message to return one
 * of those fields. McReadingException and McUniversalError return their message field, while
 * McXMLReadingException returns its error-code string.
 */
using System;

public class McReadingException : Exception
{
    private string message;
    private string strError;

    public string getMessage()
    {
        return message;
    }

    public string getStringErrorCode()
    {
        return strError;
    }

    public override string Message
    {
        get
        {
            return getMessage();
        }
    }
}

public class McUniversalError : Exception
{
    private string message;

    public string GetUniversalMessage()
    {
        return message;
    }

    public override string Message
    {
        get
        {
            return GetUniversalMessage();
        }
    }
}

public class McXMLReadingException : Exception
{
    private string message;
    private string strError;

    public string getMessage()
    {
        return message;
    }

    public string getStringErrorCode()
    {
        return strError;
    }

    public override string Message
    {
        get
        {
            // Unlike McReadingException, Message here yields strError rather than the message
            // field.
            return getStringErrorCode();
        }
    }
}

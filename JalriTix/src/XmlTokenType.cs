/*
 * Kinds of XML token, numbered explicitly from None at zero to Value at six.
 */
using System;

public enum XmlTokenType
{
    None=0,
    SpecialChar=1,
    Escape=2,
    Comment=3,
    Element=4,
    Attribute=5,
    Value=6,
}

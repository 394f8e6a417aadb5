/* Stand-in for SIX's Windows-only IBANKernel(64).dll: converts Swiss clearing + account numbers to IBANs and checks IBANs (ISO 13616 mod 97); it holds no bank list. */
#include <ctype.h>
#include <string.h>

/* Result codes read by the managed BankResolver.ToStatus. */
enum { STRUCTURED = 1, STRUCTURED_QR = 3, MALFORMED = 10, BANK_UNKNOWN = 11, TOO_LARGE = 22, CHECKSUM_INCORRECT = 27 };

static void put(char *buffer, int length, const char *value)
{
    if (buffer != NULL && length > 0)
    {
        strncpy(buffer, value, (size_t)length - 1);
        buffer[length - 1] = '\0';
    }
}

/* Keeps letters (upper-cased) and digits; spaces, dots and dashes are separators. Returns -1 on any other character. */
static int normalize(const char *input, char *output, int capacity)
{
    int length = 0;

    for (; input != NULL && *input; input++)
    {
        if (isalnum((unsigned char)*input))
        {
            if (length == capacity - 1)
            {
                return capacity;
            }
            output[length++] = (char)toupper((unsigned char)*input);
        }
        else if (*input != ' ' && *input != '.' && *input != '-')
        {
            return -1;
        }
    }
    output[length] = '\0';
    return length;
}

/* Remainder of the IBAN mod 97, with its first four characters moved to the end and letters counted as 10..35. */
static int ibanRemainder(const char *iban)
{
    int length = (int)strlen(iban);
    int remainder = 0;

    for (int i = 0; i < length; i++)
    {
        char c = iban[(i + 4) % length];
        remainder = isdigit((unsigned char)c) ? (remainder * 10 + (c - '0')) % 97 : (remainder * 100 + (c - 'A' + 10)) % 97;
    }
    return remainder;
}

/* Writes the IID without leading zeroes into bc and returns the code of a valid result. */
static int validResult(const char *iban, const char *iid, char *ibanOut, int ibanLength, char *bc, int bcLength, char *pc, int pcLength)
{
    while (*iid == '0' && iid[1] != '\0')
    {
        iid++;
    }
    put(ibanOut, ibanLength, iban);
    put(bc, bcLength, iid);
    put(pc, pcLength, "");

    int value = 0;
    for (const char *c = iid; *c; c++)
    {
        value = value * 10 + (*c - '0');
    }
    return (value >= 30000 && value <= 31999) ? STRUCTURED_QR : STRUCTURED;
}

int IT_IBANVersion(int *major, int *minor, char *validThru, int validThruLength)
{
    *major = 1 << 16;
    *minor = 0;
    put(validThru, validThruLength, "");
    return 1;
}

int IT_IBANConvert(const char *accountNumber, const char *instituteId, char *iban, int ibanLength, char *bc, int bcLength, char *pc, int pcLength, char *reserved, int reservedLength)
{
    char account[64];
    char iid[16];
    int accountLength = normalize(accountNumber, account, sizeof account);
    int iidLength = normalize(instituteId, iid, sizeof iid);

    put(iban, ibanLength, "");
    put(bc, bcLength, "");
    put(pc, pcLength, "");

    /* An IBAN may come as the account or, with no account, as the institute id. */
    if (accountLength == 0 && iidLength == 21)
    {
        strcpy(account, iid);
        accountLength = iidLength;
    }

    if (accountLength == 21 && (strncmp(account, "CH", 2) == 0 || strncmp(account, "LI", 2) == 0) && isdigit((unsigned char)account[2]) && isdigit((unsigned char)account[3]))
    {
        char ibanIid[6];

        if (ibanRemainder(account) != 1)
        {
            return CHECKSUM_INCORRECT;
        }
        memcpy(ibanIid, account + 4, 5);
        ibanIid[5] = '\0';
        for (int i = 0; i < 5; i++)
        {
            if (!isdigit((unsigned char)ibanIid[i]))
            {
                return MALFORMED;
            }
        }
        return validResult(account, ibanIid, iban, ibanLength, bc, bcLength, pc, pcLength);
    }

    /* Otherwise the institute id is a clearing number of 3 to 5 digits and the account fills the 12 characters after it. */
    if (iidLength < 3 || iidLength > 5 || strspn(iid, "0123456789") != (size_t)iidLength)
    {
        return BANK_UNKNOWN;
    }
    if (accountLength <= 0)
    {
        return MALFORMED;
    }
    if (accountLength > 12)
    {
        return TOO_LARGE;
    }

    char result[22];
    int checkDigits;

    /* CH00 + IID on 5 digits + account on 12 characters, zero-padded on the left. */
    memcpy(result, "CH00", 4);
    memset(result + 4, '0', 17);
    memcpy(result + 4 + 5 - iidLength, iid, (size_t)iidLength);
    memcpy(result + 21 - accountLength, account, (size_t)accountLength);
    result[21] = '\0';

    checkDigits = 98 - ibanRemainder(result);
    result[2] = (char)('0' + checkDigits / 10);
    result[3] = (char)('0' + checkDigits % 10);

    char paddedIid[6];
    memcpy(paddedIid, result + 4, 5);
    paddedIid[5] = '\0';
    return validResult(result, paddedIid, iban, ibanLength, bc, bcLength, pc, pcLength);
}

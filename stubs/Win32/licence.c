/*
 * Stand-in for the licence library Quest.Compare.Common.dll, which is not to be had here. It
 * always refuses: every check, option, info and environment call returns LICENSE_FAIL and leaves
 * its outputs empty, and LicenseTranslateCode returns Failure. The entry points carry exactly the
 * names that CPAWrapper.cs gives them; the comment over each says which wrapper member uses it.
 */
#include <stdint.h>
#include <string.h>

#define LICENSE_FAIL 0xFFEFFA01u
#define TRANSLATE_FAILURE (-1)
/* license_code_info_t: seven inline buffers of 1024 one-byte characters. */
#define CODE_INFO_SIZE (7 * 1024)

static void Clear(char *sBuffer, int32_t nSize)
{
    if (sBuffer != NULL && nSize > 0)
        sBuffer[0] = 0;
}

/* CPAWrapper.LicenseGetMachInfo */
uint32_t O0OOO00O0O000OO0lIlIIlllIlIIIIl(void *pElements)
{
    return LICENSE_FAIL;
}

/* CPAWrapper.LicenseGetEnv */
uint32_t O0O0O000O0O0OO0OIlllIIlIIlIlIll(char *sKey, int32_t nKeySize, char *sCustomer, int32_t nCustomerSize, uint32_t nProductNumber)
{
    Clear(sKey, nKeySize);
    Clear(sCustomer, nCustomerSize);
    return LICENSE_FAIL;
}

/* CPAWrapper.GetOption */
uint32_t O000O00000OO000OIIlIllIIlllllIl(const char *sKey, int32_t nId, int32_t *pnValue)
{
    *pnValue = 0;
    return LICENSE_FAIL;
}

/* CPAWrapper.GetFirst */
uint32_t OO0OOOOO000O0000IIIIlIIIlIIIIlI(const char *sKey, int32_t nId, int32_t *pnGotId, int32_t *pnValue, int32_t *pnPos)
{
    *pnGotId = *pnValue = *pnPos = 0;
    return LICENSE_FAIL;
}

/* CPAWrapper.GetNext */
uint32_t OOOO00OOO0000OOOllllllllIlIlIlI(const char *sKey, int32_t nId, int32_t *pnGotId, int32_t *pnValue, int32_t *pnPos)
{
    *pnGotId = *pnValue = *pnPos = 0;
    return LICENSE_FAIL;
}

/* CPAWrapper.LicenseCheck0 */
uint32_t O0OOOOO00O000OO0lIIIIllllllIIIl(const char *sKey, const char *sCustomer, uint32_t nProductNumber, uint32_t *pnVersion, int32_t *pnD)
{
    *pnVersion = 0;
    return LICENSE_FAIL;
}

/* CPAWrapper.LicenseCheck1 */
uint32_t O0OOOOO000000OO0lIIIIlllIlIIIIl(const char *sKey, const char *sCustomer, uint32_t nProductNumber, uint32_t *pnVersion, int32_t *pnD)
{
    *pnVersion = 0;
    return LICENSE_FAIL;
}

/* CPAWrapper.LicenseCheck2 */
uint32_t O0OOO0O00O0000O0lIIIIllIlIllIIl(const char *sKey, const char *sCustomer, uint32_t nProductNumber, uint32_t *pnVersion, int32_t *pnD)
{
    *pnVersion = 0;
    return LICENSE_FAIL;
}

/* CPAWrapper.LicenseCheck3 */
uint32_t O0OOO0O00O0O0O00lIIlIllIlllIIIl(const char *sKey, const char *sCustomer, uint32_t nProductNumber, uint32_t *pnVersion, int32_t *pnD)
{
    *pnVersion = 0;
    return LICENSE_FAIL;
}

/* CPAWrapper.LicenseCheck4 */
uint32_t O0OO0OO0OO000OO0lIIIIlllllIIIIl(const char *sKey, const char *sCustomer, uint32_t nProductNumber, uint32_t *pnVersion, int32_t *pnD)
{
    *pnVersion = 0;
    return LICENSE_FAIL;
}

/* CPAWrapper.LicenseCheckAndErrorMsg0 */
uint32_t OOO0O0O00OOO00O0IlllIIlllIIlIll(const char *sKey, const char *sCustomer, uint32_t nProductNumber, uint32_t *pnVersion, char *sMsg, int32_t nMsgLen, int32_t *pnD)
{
    *pnVersion = 0;
    Clear(sMsg, nMsgLen);
    return LICENSE_FAIL;
}

/* CPAWrapper.LicenseCheckAndErrorMsg1 */
uint32_t OOO0O0O00O0O00O0IlllIIlIlIIlIll(const char *sKey, const char *sCustomer, uint32_t nProductNumber, uint32_t *pnVersion, char *sMsg, int32_t nMsgLen, int32_t *pnD)
{
    *pnVersion = 0;
    Clear(sMsg, nMsgLen);
    return LICENSE_FAIL;
}

/* CPAWrapper.LicenseCheckAndErrorMsg2 */
uint32_t OOO0O0OO0O0O00O0IlllIIllIIllIll(const char *sKey, const char *sCustomer, uint32_t nProductNumber, uint32_t *pnVersion, char *sMsg, int32_t nMsgLen, int32_t *pnD)
{
    *pnVersion = 0;
    Clear(sMsg, nMsgLen);
    return LICENSE_FAIL;
}

/* CPAWrapper.LicenseCheckAndErrorMsg3 */
uint32_t OOO000O00OO000O0IllIlIlIlIlIIll(const char *sKey, const char *sCustomer, uint32_t nProductNumber, uint32_t *pnVersion, char *sMsg, int32_t nMsgLen, int32_t *pnD)
{
    *pnVersion = 0;
    Clear(sMsg, nMsgLen);
    return LICENSE_FAIL;
}

/* CPAWrapper.LicenseCheckAndErrorMsg4 */
uint32_t OOOOO0OO0OOOO0O0IlIlIIlIlIllIll(const char *sKey, const char *sCustomer, uint32_t nProductNumber, uint32_t *pnVersion, char *sMsg, int32_t nMsgLen, int32_t *pnD)
{
    *pnVersion = 0;
    Clear(sMsg, nMsgLen);
    return LICENSE_FAIL;
}

/* CPAWrapper.LicenseTranslateCode */
int32_t OO0OOO0OOO00OOOOllIlllIlIlIIllI(uint32_t nCode, void *pCodeInfo)
{
    memset(pCodeInfo, 0, CODE_INFO_SIZE);
    return TRANSLATE_FAILURE;
}

/* CPAWrapper.LicenseInfo */
uint32_t OO0OOO0OOO000OO0llIIIIIlIlIIlII(const char *sKey, uint32_t *pnProductNumber, uint32_t *pnVersion, uint32_t *pnPeriod)
{
    *pnProductNumber = *pnVersion = *pnPeriod = 0;
    return LICENSE_FAIL;
}

/* CPAWrapper.LicenseCurrentDay */
uint32_t OO0OOOOO0O000OO0llIIllIIIlIllII(void)
{
    return 0;
}

/* CPAWrapper.HashBuffer */
int32_t O0O0000OO0O00O0OIllllIlIIlIlIIl(const char *sBuffer, int32_t nLen, char *sOut)
{
    sOut[0] = 0;
    return (int32_t)LICENSE_FAIL;
}

/* CPAWrapper.LicenseGetChecksum */
uint32_t O0OOO00O0OO0O0O0lIlIIllIlIIIIIl(const char *sText)
{
    return 0;
}

/*
 * Names three date layouts by the date parts each one holds.
 */
namespace KansokuMailRcv
{
    enum datekind
    {
        yymmdd,
        yymm,
        mmdd
    }
}

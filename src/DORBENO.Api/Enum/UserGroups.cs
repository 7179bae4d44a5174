/*
 * User group names; the work item deletion action turns PDAdminGroup into its required role string
 * with nameof, so member names matter.
 */
namespace DORBENO.Api.Enum
{
    public enum UserGroups
    {
        PDAdminGroup,
        PDUserGroup,
        Audits,
        CabinetAdmins,
        Y2020,
        SecurityAdmin,
        PowerUser,
        rectorat,
        staff,
        students,
        ippt_staff,
        imfn_staff,
        Indexers,
        lp,
        nulp_staff,
        ikta_staff,
        ikta_student
    }
}

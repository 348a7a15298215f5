// imported by BulletWeaponScriptableROOT.cs (using static); nothing of it is used there
public static class ExternTools
{
}

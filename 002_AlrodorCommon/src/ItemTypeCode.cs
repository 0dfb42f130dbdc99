/*
 * Item kinds with implicit values, so None is 0 and Folder is 8.
 */
using System.ComponentModel;

namespace Alrodor.Common
{
    public enum ItemTypeCode
    {
        None,
        Custom,
        User,
        Team,
        Private,
        Public,
        PrivatePublic,
		Favorite,
		Folder

    }

}

/*
 * One stored string value per setting key; NotaryDbContext makes Key the table's primary key.
 */
using Common.Enums;
using System.ComponentModel.DataAnnotations.Schema;

namespace DAL.DAOs
{
	[Table("UserSetting")]
	public class UserSettingDAO
	{
		public UserSettingKey Key { get; set; }

		public string Value { get; set; }
	} 
}

/*
 * Enumerates four application packages; each member's Display attribute gives a short Name key and
 * a Description stating what that application is for.
 */
using System.ComponentModel.DataAnnotations;

namespace UniversalQuery.Data.Entities.Application {
	public enum AppName {
		[Display(Name = "app", Description = "Приложение для создания заявления")] AppZip,

		[Display(Name = "check", Description = "Приложение для проверки заявлений")] CheckZip,

		[Display(Name = "list", Description = "Приложение для проверки списков")] ListZip,

		[Display(Name = "simple", Description = "Приложение для создания упрощенного заявления на услугу")] SimplifiedZip
	}
}

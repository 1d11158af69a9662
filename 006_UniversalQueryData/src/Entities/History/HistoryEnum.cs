/*
 * Names the four kinds of record operation: create, read, update, delete.
 */
namespace UniversalQuery.Data.Entities.History {
	public enum HistoryEnum {
		CREATE,
		READ,
		UPDATE,
		DELETE
	}
}

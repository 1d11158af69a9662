/*
 * Three ordered levels for loading request images and documents.
 */
namespace Legacy.Request
{
	public enum LoadImagesEnum
	{
		WithImages = 1,

		WithoutImages = 2,

		WithoutImagesAndDocument = 3,
	}
}

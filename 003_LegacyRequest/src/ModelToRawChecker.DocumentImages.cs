/*
 * Checks that a request model holds images for the documents DocumentChecker reports as required
 * and, unless the load option skips it, checks each image's contents.
 */
using Legacy.Request.Domain.Entities;
using System.Collections.Generic;
using UniversalQuery.Validation;
namespace Legacy.Request
{
    /// <summary>
    /// Проверка наличия в модели запроса изображений обязательных документов.
    /// </summary>
    internal sealed partial class ModelToRawChecker : RequestModelChecker
    {
        /// <summary>
        /// loadImages sets the depth: WithoutImagesAndDocument skips everything, WithoutImages
        /// stops after the required-document check, and the default WithImages also checks each
        /// image.
        /// </summary>
        public void EndCheckContainsDocumentImages(RequestModel model, LoadImagesEnum loadImages = LoadImagesEnum.WithImages)
        {
            //Проверка документов и изображений не запрошена
            if (loadImages == LoadImagesEnum.WithoutImagesAndDocument)
                return;

            // The section and route are entered before any check below runs.
            Enter(SectionEnum.ScanFiles);
            RouteEnter<ModelToRawCheckerWrapper>(p => p.model.DocumentCollection.ImagesCollection, null);
            IEnumerable<RequiredDocument> required = DocumentChecker.Instance.Check(model);
            ContainsDocumentImage(required);

            //Проверка содержимого изображений не запрошена
            if (loadImages == LoadImagesEnum.WithoutImages)
                return;

            foreach (DocumentImages image in model.DocumentCollection.ImagesCollection)
            {
                ContainsImageInDocument(image);
            }
        }

        /// <summary>
        /// Gives RouteEnter a typed root for its path expression.
        /// </summary>
        internal class ModelToRawCheckerWrapper
        {
            public RequestModel model { get; set; }
        }
    }
}

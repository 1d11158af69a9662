using Legacy.Request.Domain.Entities;
using System.Collections.Generic;
using UniversalQuery.Validation;
namespace Legacy.Request
{
    /// <summary>
    /// RequestModelChecker para validar que el modelo posea información suficiente para exportar una ley.
    /// </summary>
    internal sealed partial class ModelToRawChecker : RequestModelChecker
    {
        /// <summary>
        /// With the default WithImages, both the required-document check and the per-image content
        /// check run.
        /// </summary>
        public void EndCheckContainsDocumentImages(RequestModel model, LoadImagesEnum loadImages = LoadImagesEnum.WithImages)
        {
            //si no se solicitó verificar las imágenes, salimos del método.
            if (loadImages == LoadImagesEnum.WithoutImagesAndDocument)
                return;

            Enter(SectionEnum.ScanFiles);
            RouteEnter<ModelToRawCheckerWrapper>(p => p.model.DocumentCollection.ImagesCollection, null);
            IEnumerable<RequiredDocument> required = DocumentChecker.Instance.Check(model);
            ContainsDocumentImage(required);

            //si no se solicitó validar el contenido de las imágenes, terminamos acá
            if (loadImages == LoadImagesEnum.WithoutImages)
                return;

            // Every image in the collection is checked here, not only the images of required
            // documents.
            foreach (DocumentImages image in model.DocumentCollection.ImagesCollection)
            {
                ContainsImageInDocument(image);
            }
        }

        /// <summary>
        /// Gives RouteEnter a typed path to the model's images collection.
        /// </summary>
        internal class ModelToRawCheckerWrapper
        {
            public RequestModel model { get; set; }
        }
    }
}

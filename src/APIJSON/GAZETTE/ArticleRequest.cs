/*
 * Serializable message that extends BaseMessage with a single gazette article.
 */
using System;
using APIJSON.GLOBAL;

namespace APIJSON.GAZETTE
{
    [Serializable]
    public class ArticleRequest : BaseMessage
    {
        public CompanyEvent article;
    }
}

/* BOF repository, version 2 to 3: the version row. The class and field masters of the repository tables */
/* come from Repository\empty.schema, which is merged after this script. */
UPDATE BOF__REPOSITORY_PROPERTIES SET PROPERTY_VALUE = '3' WHERE PROPERTY_NAME = 'RepositoryVersion';

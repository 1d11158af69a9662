-- Reference rows for the data layer tests; every table is emptied first.
TRUNCATE REGION, RAION, DIVISION, DIVISION_RERA, CLAIM_ENUM, DOWNLOADS, SYSUSER, SYSUSER_ACCESS, SYSUSER_HISTORY,
    CLAIM_LIST_HISTORY, LIST_DBF_HISTORY, ORGANIZATION_HISTORY, CLAIM_HISTORY, ORGANIZATION, CLAIM_LIST, CLAIM_ENTRY,
    CLAIM_STATUS, CLAIM_RESPONSE, LIST_DBF, LIST_ENTRY, CLDIVISION_TREE_VERSIONS, CLDIVISION_TREE RESTART IDENTITY;
INSERT INTO REGION VALUES (87, 'Москва'), (60, 'Московская область'), (45, 'Тверская область');
INSERT INTO RAION VALUES (87, 1, 'Арбат'), (87, 5, 'Тверской'), (60, 1, 'Балашиха');
INSERT INTO DIVISION VALUES (100000000, 'Отделение', 1, NULL), (110000000, 'Управление 1', 2, 100000000),
    (111000000, 'Отдел 1', 3, 110000000), (120000000, 'Управление 2', 2, 100000000);
INSERT INTO DIVISION_RERA VALUES (110000000, 87, 5), (120000000, 60, 1);
INSERT INTO CLAIM_ENUM (T, C, N, SHORT_NAME, S, DISABLED) VALUES
    ('Claim', '01', 'Заявление о назначении пенсии', 'Назначение', 1, 0),
    ('Claim', '02', 'Заявление о доставке пенсии', 'Доставка', 2, 0),
    ('Simple', '01', 'Упрощенное заявление', 'Упрощенное', 3, 1);
INSERT INTO DOWNLOADS VALUES ('app', 'app.zip'), ('check', 'check.zip'), ('list', 'list.zip'), ('simple', 'simple.zip');
